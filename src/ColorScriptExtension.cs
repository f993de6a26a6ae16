/*
 * Extension methods on Unity's Color that measure lightness as the mean of the largest and
 * smallest RGB channel and shift channels up or down. GetVisibleOverlapColor uses that lightness
 * to pick a contrasting colour by moving all three channels half a step toward the opposite end.
 * Private helpers find the smallest and largest channel by index.
 */
using UnityEngine;

public static class ColorScriptExtension {

    /// <summary>
    /// Example: (0.2, 0.4, 0.1) has lightness 0.25, so it becomes (0.7, 0.9, 0.6). Results are not
    /// clamped to 0–1.
    /// </summary>
    public static Color GetVisibleOverlapColor(this Color c) {
        if (c.GetLightness() < 0.5f) {
            return  c.IncrementAllComponents(0.5f);
        }
        return c.IncrementAllComponents(-0.5f);
    }

    /// <summary>
    /// Every channel equal to the maximum moves, so ties change together: (0.2, 0.8, 0.8) plus 0.1
    /// gives (0.2, 0.9, 0.9).
    /// </summary>
    public static Color IncrementMax(this Color c, float amount) {
        float colorMax = c.ColorMax();
        float newMax = colorMax + amount;

        if (c.r == colorMax)
            c.r = newMax;
        if (c.g == colorMax)
            c.g = newMax;
        if (c.b == colorMax)
            c.b = newMax;
        return c;
    }

    public static Color IncrementMin(this Color c, float amount) {
        float colorMin = c.ColorMin();
        float newMin = colorMin + amount;

        if (c.r == colorMin)
            c.r = newMin;
        if (c.g == colorMin)
            c.g = newMin;
        if (c.b == colorMin)
            c.b = newMin;
        return c;
    }

    public static Color IncrementAllComponents(this Color c, float amount) {
        return new Color(c.r + amount, c.g + amount, c.b + amount);
    }

    public static bool IsDark (this Color c) {
        return c.GetLightness() < 0.5f;
    }

    public static float GetLightness (this Color c) {
        return (c.ColorMin() + c.ColorMax()) / 2f;
    }

    /// <summary>
    /// Strict comparisons send ties to the later channel; for example (0.3, 0.3, 0.5) yields 1. The
    /// value returned is the same either way.
    /// </summary>
    static int MinIndex(this Color c) {
        if (c.r < c.g && c.r < c.b)
            return 0;
        if (c.g < c.b)
            return 1;
        else
            return 2;
    }


    static float ColorMin (this Color c) {
        return c.ComponentFromIndex(c.MinIndex());
    }

    static int MaxIndex(this Color c) {
        if (c.r > c.g && c.r > c.b)
            return 0;
        if (c.g > c.b)
            return 1;
        else
            return 2;
    }

    static float ColorMax(this Color c) {
        return c.ComponentFromIndex( c.MaxIndex());
    }

    static float ComponentFromIndex(this Color c, int i) {
        if (i == 0)
            return c.r;
        if (i == 1)
            return c.g;
        if (i == 2)
            return c.b;

        return -1;
    }
}
