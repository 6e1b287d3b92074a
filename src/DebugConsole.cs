/*
 * Collects every Unity log message into an in-memory list and shows it in a draggable IMGUI
 * window. OnEnable hooks HandleLog into Application.logMessageReceived and OnDisable unhooks it.
 * Update flips the show flag from a key press or a held multi-touch. OnGUI opens the window only
 * while show is set, and ConsoleWindow draws the shared logs list along with its Clear, Collapse
 * and AutoScroll controls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class DebugConsole
    : MonoBehaviour
{
    [SerializeField]
    public KeyCode toggleKey = KeyCode.BackQuote;

    private List<Log> logs = new List<Log>();
    private Vector2 scrollPosition;
    private bool show;
    private bool collapse;
    private bool autoscroll;
    private const int margin = 20;

    private Rect windowRect = new Rect(margin, margin, Screen.width - (margin * 2), Screen.height - (margin * 2));
    /// <summary>
    /// Drag handle for GUI.DragWindow; the 10000 px width spans the whole top 20 px strip whatever
    /// the window's size.
    /// </summary>
    private Rect titleBarRect = new Rect(0, 0, 10000, 20);
    private GUIContent clearLabel = new GUIContent("Clear", "Clear the contents of the console.");
    private GUIContent collapseLabel = new GUIContent("Collapse", "Hide repeated messages.");
    private GUIContent autoscrollLabel = new GUIContent("AutoScroll", "always scroll to bottom");

    private static readonly Dictionary<LogType, Color> logTypeColors = new Dictionary<LogType, Color>()
	{
		{ LogType.Assert, Color.white },
		{ LogType.Error, Color.red },
		{ LogType.Exception, Color.red },
		{ LogType.Log, Color.white },
		{ LogType.Warning, Color.yellow },
	};

    private struct Log
    {
        public string message;
        public string stackTrace;
        public LogType type;
    }

    [Conditional("RENRENOR_DEBUG")]
    void OnEnable()
    {
        WW.debug.debuggerActive = true;
        Application.logMessageReceived += HandleLog;
    }

    [Conditional("RENRENOR_DEBUG")]
    void OnDisable()
    {
        Application.logMessageReceived -= HandleLog;
    }

    float update_timer = 0.0f;
    float TIME = 2.0f;

    [Conditional("RENRENOR_DEBUG")]
    void Update()
    {
        if (Input.GetKeyDown(toggleKey))
        {
            show = !show;
        }

        // 4 Touch down on iOS and Android to show/hide the debug console
        if (Input.touchCount > 3)
        {
            // Grows only on frames with four or more touches and is not reset when the fingers
            // lift, so short holds add up; at 60 fps about 120 such frames reach 2.0 and toggle
            // the console.
            update_timer += Time.deltaTime;
            if (update_timer >= TIME)
            {
                show = !show;
                update_timer = 0;
            }
        }
    }

    [Conditional("RENRENOR_DEBUG")]
    void OnGUI()
    {
        if (!show)
        {
            return;
        }

        windowRect = GUILayout.Window(123456, windowRect, ConsoleWindow, "Console");
    }

    void ConsoleWindow(int windowID)
    {
        GUIStyle style = new GUIStyle(GUI.skin.label);
        style.fontSize = 25;

        // These lines change the current skin's scrollbars, not a copy: at 5% of screen width (54
        // px on a 1080-wide screen), any other IMGUI scroll view using that skin is affected too.
        GUI.skin.verticalScrollbar.fixedWidth = Screen.width * 0.05f;
        GUI.skin.verticalScrollbarThumb.fixedWidth = Screen.width * 0.05f;

        scrollPosition = GUILayout.BeginScrollView(scrollPosition);
        for (int i = 0; i < logs.Count; i++)
        {
            var log = logs[i];

            if (collapse)
            {
                // Compares against the previous stored entry, not the last one shown, so only
                // adjacent repeats fold: A, A, B, A shows A, B, A.
                var matchingLog = i > 0 && log.message == logs[i - 1].message;

                if (matchingLog)
                {
                    continue;
                }
            }

            GUI.contentColor = logTypeColors[log.type];
            GUILayout.Label(log.message, style);
        }

        if (autoscroll)
        {
            // An oversized offset that the scroll view clamps to its maximum, which keeps the
            // newest entry in view while autoscroll is on.
            scrollPosition.y = int.MaxValue;
        }

        GUILayout.EndScrollView();

        GUI.contentColor = Color.white;
        GUILayout.BeginHorizontal();

        if (GUILayout.Button(clearLabel, style))
        {
            logs.Clear();
        }

        collapse = GUILayout.Toggle(collapse, collapseLabel, style, GUILayout.ExpandWidth(true));
        autoscroll = GUILayout.Toggle(autoscroll, autoscrollLabel, style, GUILayout.ExpandWidth(true));

        GUILayout.EndHorizontal();

        // Allow the window to be dragged by its title bar.
        GUI.DragWindow(titleBarRect);
    }

    void HandleLog(string message, string stackTrace, LogType type)
    {
        logs.Add(new Log()
        {
            message = message,
            stackTrace = stackTrace,
            type = type,
        });
    }
}
