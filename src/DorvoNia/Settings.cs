using System;
using System.Collections.Generic;
using System.Drawing;

namespace DorvoNia
{
    /// <summary>
    /// The program-wide state that the screens share: the spectrum sweep as last shown, the
    /// marker and delta, the trigger, the LTE frequency list and the value handed back by the
    /// entry screens.
    /// </summary>
    public static class Settings
    {
        public enum TraceState { WRITE, MAX, AVG, BLANK, VIEW }
        public enum States { OFF, ON, Peak }
        // Each value equals the DT_ constant Spectrum keeps for the same entry.
        public enum MenuStates { FreqCenter = 1, FreqSpan, FreqStart, FreqStop, Traces, ResBW, RefLevel, VidSmooth, ScrAvg, Triggered }

        public class RangeSettings
        {
            public string Title = "";
            public string Units = "";
            public List<string> Entry = new List<string>();
            public int EntryIndex = 0;
        }

        // Spectrum, in Hz; a span below zero has not been set yet.
        public static double CenterHz;
        public static double SpanHz;
        public static double StartHz;
        public static double StopHz;
        public static double FullSpanHz;
        public static double LastSpanHz;
        public static ushort ResBW;
        public static short ReferenceLevel;
        public static ushort VideoSmoothing;
        public static ushort ScreenAverage;
        public static int[] Trace = new int[3];

        // Marker (MarkerControl 1) and delta (MarkerControl 2).
        public static int MarkerControl;
        public static int MarkerState;
        public static uint MarkerBin;
        public static short MarkerRSSI;
        public static int DeltaState;
        public static uint DeltaBin;
        public static short DeltaRSSI;
        public static short MaxRssi;
        public static uint MaxRssiBin;

        public static bool TriggerOn;
        public static bool TriggerWaiting;
        public static short TriggerLevel;
        public static ushort TriggerDelay;

        // The value an entry screen hands back, and the list the range screen offers.
        public static double NewValue;
        public static RangeSettings Range = new RangeSettings();

        // LTE: the scan list in MHz, the frequency being reported, the single frequency in MHz
        // and the chosen cell.
        public static double[] Frequencies = new double[50];
        public static ushort FrequencyCount;
        public static bool FrequencyListChanged;
        public static ushort FrequencyIndex;
        public static double CurrentFrequency;
        public static double SingleFrequency;
        public static ushort SingleID;
        public static int LteBandwidth = 20000;
        public static Color[] FrequencyColor = {
            Color.Lime, Color.Yellow, Color.Cyan, Color.Magenta, Color.Orange, Color.White, Color.Red, Color.DeepSkyBlue,
            Color.Pink, Color.Gold, Color.SpringGreen, Color.Violet, Color.Coral, Color.LightGray, Color.Khaki, Color.Aquamarine };

        public static void Init()
        {
            CenterHz = 2450e6;
            SpanHz = 100e6;
            StartHz = 2400e6;
            StopHz = 2500e6;
            FullSpanHz = -1;
            LastSpanHz = -1;
            ResBW = 100;
            ReferenceLevel = -70;
            VideoSmoothing = 1;
            ScreenAverage = 1;
            Trace = new int[] { (int)TraceState.WRITE, (int)TraceState.BLANK, (int)TraceState.BLANK };
            MarkerControl = 1;
            MarkerState = DeltaState = (int)States.OFF;
            TriggerOn = TriggerWaiting = false;
            TriggerLevel = -80;
            TriggerDelay = 0;
            FrequencyListChanged = false;
        }

        private static int ControlledState
        {
            get { return MarkerControl == 1 ? MarkerState : DeltaState; }
            set { if (MarkerControl == 1) MarkerState = value; else DeltaState = value; }
        }

        private static void MoveControlled(uint bin, short rssi)
        {
            if (MarkerControl == 1) { MarkerBin = bin; MarkerRSSI = rssi; }
            else { DeltaBin = bin; DeltaRSSI = rssi; }
        }

        public static void ToggleMarker()
        {
            if (ControlledState == (int)States.OFF)
            {
                ControlledState = (int)States.ON;
                if ((MarkerControl == 1 ? MarkerBin : DeltaBin) == 0)
                    CenterMarker();
            }
            else
                ControlledState = (int)States.OFF;
        }

        /// <summary>
        /// The centre of the sweep, as a bin of 0.05 MHz.
        /// </summary>
        public static void CenterMarker()
        {
            MoveControlled((uint)Math.Round(CenterHz / 50e3), MarkerControl == 1 ? MarkerRSSI : DeltaRSSI);
            if (ControlledState == (int)States.OFF)
                ControlledState = (int)States.ON;
        }

        public static void PeakMarker()
        {
            MoveControlled(MaxRssiBin, MaxRssi);
            if (ControlledState == (int)States.OFF)
                ControlledState = (int)States.ON;
        }

        /// <summary>
        /// Peak tracking: in state Peak the marker follows each sweep's maximum.
        /// </summary>
        public static void ToggleTrack()
        {
            if (ControlledState == (int)States.Peak)
                ControlledState = (int)States.ON;
            else
            {
                ControlledState = (int)States.Peak;
                PeakMarker();
            }
        }
    }
}
