using System;

/// <summary>
/// Names the file or module a class belongs to.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class DefineInFileAttribute : Attribute
{
    public string FileName { get; private set; }

    public DefineInFileAttribute(string sFileName)
    {
        FileName = sFileName;
    }
}
