// Stand-in for the WW debug library (outside library, not available here): only the switch that turns its debugger on.
public static class WW
{
    public static class debug
    {
        public static bool debuggerActive;
    }
}
