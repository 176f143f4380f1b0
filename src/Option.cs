/// <summary>
/// A two-button choice shown by the Modal; choice stays 0 until picked, then 1 or 2.
/// </summary>
public class Option
{
    public string[] options;
    public int choice;

    public Option(string[] options)
    {
        this.options = options;
        choice = 0;
    }
}
