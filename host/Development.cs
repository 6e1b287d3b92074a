// The scenes' objects of the development build only (the host started with `-c Development`, which defines the game's
// RENRENOR_DEBUG): the tester panel (F1), the log consoles (backquote, and Q with its visual, scroll, entry template and
// buttons), the error log written to the data folder, the speed and auto-play switches, the save inspector, the
// frame-time overlay, and on the board the input overlay (which hides itself as it starts). The release build has none
// of them.
using Pooks;
using UnityEngine;
using UnityEngine.UI;

namespace PooksHost
{
    public static partial class Scenes
    {
        // Set by the development build's start (or a test): the scenes get the development objects.
        public static bool Development;

        static void BuildDevelopmentTools()
        {
            Add<DebugOptions>(Go("DebugOptions"));
            Add<DebugConsole>(Go("DebugConsole"));
            Add<ErrorExceptionHandler>(Go("ErrorExceptionHandler"));
            Add<FasterTest>(Go("FasterTest"));
            Add<DebugPlayerStatusComponent>(Go("DebugPlayerStatus"));
            Add<FPSBehaviour>(Go("FPSBehaviour"));

            GameObject console = Go("UIConsole");
            UIConsole pConsole = Add<UIConsole>(console);
            GameObject visual = Go("Visual", console);
            GameObject scrollGo = Go("Scroll", visual);
            ScrollRect scroll = Add<ScrollRect>(scrollGo);
            scroll.verticalScrollbar = Add<Scrollbar>(Go("Scrollbar", scrollGo));
            // A line is a button that opens its details.
            UIButton line = NguiButton("LogTemplate", Go("Content", scrollGo));
            GameObject template = line.gameObject;
            template.SetActive(false);
            UIConsoleLog log = Add<UIConsoleLog>(template);
            Set(log, "m_Text", Add<Text>(Go("Text", template)));
            line.onClick.Add(new EventDelegate(log, "OnClickDetails"));
            GameObject details = Go("LogDetails", visual, false);
            NguiButton("OpenButton", console).onClick.Add(new EventDelegate(pConsole, "OnClickOpen"));
            NguiButton("CloseButton", visual).onClick.Add(new EventDelegate(pConsole, "OnClickClose"));
            NguiButton("ClearButton", visual).onClick.Add(new EventDelegate(pConsole, "OnClickClear"));
            NguiButton("CloseButton", details).onClick.Add(new EventDelegate(pConsole, "OnClickCloseDetails"));
            pConsole.m_Visual = visual;
            pConsole.m_Scroll = scroll;
            pConsole.m_LogTemplate = template;
            pConsole.m_UseApplicationReceiver = true;
            pConsole.m_LogDetails = details;
            pConsole.m_LogDetailsTxt = Add<Text>(Go("Text", details));
        }

        static void BuildInputDebug(InputGameplayController controller, Camera camera)
        {
            GameObject go = Go("InputGamepleyDebug");
            InputGamepleyDebug debug = Add<InputGamepleyDebug>(go);
            debug.m_Camera = camera;
            debug.m_LineRenderer = Add<LineRenderer>(Go("Line", go));
            debug.m_LineRenderer2 = Add<LineRenderer>(Go("Line2", go));
            debug.m_InputGameplayController = controller;
            debug.m_Draw = controller.m_DragRecognizer;
            debug.Touches = new Transform[0];
        }
    }
}
