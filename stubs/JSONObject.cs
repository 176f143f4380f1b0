// Stands in for JSONObject (the Unity JSON helper the game wraps its login and sign-up fields in): only the
// constructor from a dictionary and the conversion that lets UnityWebRequest.Post send those fields as a form.
using System.Collections.Generic;
using UnityEngine;

public class JSONObject
{
    readonly Dictionary<string, string> fields;

    public JSONObject(Dictionary<string, string> fields)
    {
        this.fields = fields;
    }

    public static implicit operator WWWForm(JSONObject o)
    {
        var form = new WWWForm();
        foreach (var field in o.fields)
            form.AddField(field.Key, field.Value);
        return form;
    }
}
