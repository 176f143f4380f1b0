/*
 * Shows an in-game panel of watched values, toggled with the backquote key. Other code calls the
 * static Watch to store a value under a key. While the panel is active, Update rebuilds the text
 * every frame from each stored pair. When Main.useDebugPanel is off, Start destroys the object.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class DebugPanel : MonoBehaviour
{
    [SerializeField] private GameObject panel;
    [SerializeField] private Text textBox;
    public static DebugPanel shared;

    Dictionary<string, object> watching = new Dictionary<string, object>();
    public bool active = false;

    public static DebugPanel instance;

    /// <summary>
    /// instance is set before the Main.useDebugPanel check, and shared only after it.
    /// </summary>
    void Start()
    {
        if (!instance)
        {
            instance = this;
        }
        if (!Main.useDebugPanel)
        {
            Destroy(gameObject);
            return;
        }
        if (!shared)
            shared = this;
        panel.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.BackQuote))
        {
            Toggle();
        }
        if (active)
        {
            var sb = new StringBuilder();
            sb.Append("Debug:");
            foreach (var item in watching)
            {
                // Each entry prints as the pair's text, in the form [key, value].
                sb.Append($"\n\n{item}");
            }
            textBox.text = sb.ToString();
        }
    }
    public void Toggle()
    {
        panel.SetActive(!panel.activeSelf);
        active = !active;
    }
    /// <summary>
    /// Replaces the value of an existing key, so each key is listed once.
    /// </summary>
    public void watch(string key, object obj)
    {
        if (watching.ContainsKey(key))
        {
            watching[key] = obj;
        }
        else
        {
            watching.Add(key, obj);
        }
    }
    /// <summary>
    /// Does nothing while the debug panel is off, so callers need no check of their own; otherwise
    /// it relies on Start having set shared.
    /// </summary>
    public static void Watch(string key,object obj)
    {
        if (Main.useDebugPanel)
            shared.watch(key, obj);
    }
}
