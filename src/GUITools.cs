/*
 * Scales IMGUI sizes by screen density relative to 160 dpi, but only when Enabled is set;
 * otherwise the factor is 1.
 */
using UnityEngine;

public static class GUITools
{
    public static bool Enabled = false;
    public static float dpiSimulated = 160f;
    
    public static float DpiScaling
    {
        get
        {
            if (Enabled)
            {
                // When Screen.dpi is not positive, dpiSimulated is used instead; e.g. 320 dpi
                // gives a factor of 2.
                if (Screen.dpi > 0)
                    return Screen.dpi / 160f;
                return dpiSimulated / 160f;
            }
            return 1;
        }
    }

    public static void SetFontSizes()
    {
        // The int casts truncate: at a factor of 1.5, fonts become 24 and scrollbars 48.
        GUI.skin.label.fontSize = (int)(16 * DpiScaling);
        GUI.skin.button.fontSize = (int)(16 * DpiScaling);
        GUI.skin.horizontalScrollbar.fixedHeight = (int)(32 * DpiScaling);
        GUI.skin.verticalScrollbar.fixedWidth = (int)(32 * DpiScaling);
        GUI.skin.horizontalScrollbarThumb.fixedHeight = (int)(33 * DpiScaling);
        GUI.skin.verticalScrollbarThumb.fixedWidth = (int)(33 * DpiScaling);
    }

    public static Rect Scale(Rect rect)
    {
        // Only width and height are scaled; x and y stay unchanged.
        var r = rect;
        r.width *= DpiScaling;
        r.height *= DpiScaling;
        return r;
    }
}
