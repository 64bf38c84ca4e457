/*
 * Declares the Desktop Window Manager calls that check whether composition is on and that read or
 * write colorization parameters; the latter two are imported by ordinal.
 */
using System;
using System.Runtime.InteropServices;
public static class DWM
    {
    [DllImport("dwmapi.dll", EntryPoint = "#131")]
    public static extern int DwmpSetColorizationParameters
        (ref DwmColorParams dcpParams, bool someBool);
    [DllImport("dwmapi.dll", EntryPoint = "#127")]
    public static extern int DwmpGetColorizationParameters
        (out DwmColorParams dcpParams);

        /// <summary>
        /// Seven 32-bit fields laid out in declaration order, passed by reference to both ordinal
        /// imports.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DwmColorParams
        {
            public UInt32 ColorizationColor;
            public UInt32 ColorizationAfterglow;
            public UInt32 ColorizationColorBalance;
            public UInt32 ColorizationAfterglowBalance;
            public UInt32 ColorizationBlurBalance;
            public UInt32 ColorizationGlassReflectionIntensity;
            public UInt32 ColorizationOpaqueBlend;
        };

    [DllImport("DwmApi.dll", PreserveSig = false)]
    internal static extern bool DwmIsCompositionEnabled();
	}
