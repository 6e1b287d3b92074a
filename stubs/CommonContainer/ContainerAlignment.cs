// Stand-in for the CommonContainer library's ContainerAlignment (outside library, not available here): only the alignment type that container items report.
public static class ContainerAlignment
{
    public enum Alignment_Type
    {
        // The code names no value; only the type is used.
    }
}
