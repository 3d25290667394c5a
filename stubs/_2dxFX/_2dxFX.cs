// Stand-in for the 2DxFX sprite-effects package: the global switches that its effect components
// read, and the shiny-reflect effect as a blank component that scripts only enable and disable.
using UnityEngine;

public static class _2DxFX { public static bool ActiveShadow; }

public class _2dxFX_Shiny_Reflect : MonoBehaviour { }
