using System;

namespace DorvoNia
{
    public delegate void SpectrumDataHandler(object sender, SpectrumData sd);
    public delegate void LteDataHandler(object sender, LteData ld);
    public delegate void GpsDataHandler(object sender, GPSData gd);

    public interface ISpectrum
    {
        void Attach(SpectrumDataHandler handler);
        void Detach(SpectrumDataHandler handler);
        void SetCenter(double MHz);
        void SetSpan(double MHz);
        void SetStart(double MHz);
        void SetStop(double MHz);
        void SetResBW(ushort kHz);
        void SetRefLvl(short dBm);
        void SetTriggerOn(short level, ushort delay);
        void SetTriggerOff();
    }

    public interface ILTE
    {
        void Attach(LteDataHandler handler);
        void Detach(LteDataHandler handler);
        void SetMode(byte mode, byte submode);
        void SetBandwidth(ushort kHz);
        void QueueFrequency(double MHz);
    }

    public interface IGPS
    {
        void Attach(GpsDataHandler handler);
        void Detach(GpsDataHandler handler);
    }

    /// <summary>
    /// The spectrum screens' view of the one DorvoNia that Main holds.
    /// </summary>
    public class YFLTE_Spectrum : ISpectrum
    {
        private DorvoNia yflte;

        public YFLTE_Spectrum(DorvoNia d)
        {
            yflte = d;
        }

        /// <summary>
        /// The unit's reply to the mode request sends the scan (InitializeScanData).
        /// </summary>
        public void Attach(SpectrumDataHandler handler)
        {
            yflte.OnSpectrumData -= handler;
            yflte.OnSpectrumData += handler;
            yflte.SetMode(DorvoNia.SPECTRUM_MODE);
        }

        public void Detach(SpectrumDataHandler handler)
        {
            yflte.OnSpectrumData -= handler;
        }

        public void SetCenter(double MHz) { yflte.SetCenterFrequency(MHz); }
        public void SetSpan(double MHz) { yflte.SetSpan(MHz); }
        public void SetStart(double MHz) { yflte.SetStart(MHz); }
        public void SetStop(double MHz) { yflte.SetStop(MHz); }
        public void SetResBW(ushort kHz) { yflte.SetResBW(kHz); }
        public void SetRefLvl(short dBm) { yflte.SetRefLvl(dBm); }

        public void SetTriggerOn(short level, ushort delay)
        {
            yflte.SpecParms.SetTriggerValue(level);
            yflte.SpecParms.SetTriggerDelay(delay);
            yflte.SetTriggerOn();
        }

        public void SetTriggerOff() { yflte.SetTriggerOff(); }
    }

    /// <summary>
    /// The LTE screens' view of the one DorvoNia that Main holds.
    /// </summary>
    public class YFLTE_LTE : ILTE
    {
        private DorvoNia yflte;

        public YFLTE_LTE(DorvoNia d)
        {
            yflte = d;
        }

        public void Attach(LteDataHandler handler)
        {
            yflte.OnLteData -= handler;
            yflte.OnLteData += handler;
        }

        public void Detach(LteDataHandler handler)
        {
            yflte.OnLteData -= handler;
        }

        /// <summary>
        /// The unit's reply to the mode request runs the chain for the sub-mode in Port_NewRecord.
        /// </summary>
        public void SetMode(byte mode, byte submode)
        {
            yflte.SubMode = submode;
            yflte.SetMode(mode);
        }

        public void SetBandwidth(ushort kHz) { yflte.SetLteBandwidth(kHz); }
        public void QueueFrequency(double MHz) { yflte.QueueFrequency(MHz); }
    }

    /// <summary>
    /// The GPS screen's view of the one DorvoNia that Main holds.
    /// </summary>
    public class YFLTE_GPS : IGPS
    {
        private DorvoNia yflte;

        public YFLTE_GPS(DorvoNia d)
        {
            yflte = d;
        }

        public void Attach(GpsDataHandler handler)
        {
            yflte.SetGPSPower(DorvoNia.GPS_ON);
            yflte.OnGpsData -= handler;
            yflte.OnGpsData += handler;
        }

        public void Detach(GpsDataHandler handler)
        {
            yflte.OnGpsData -= handler;
        }
    }

    public static class LTE_LIB
    {
        /// <summary>
        /// The unit's modes, as DorvoNia's mode constants. LTE_SINGLE is the mode the
        /// single-frequency screen's sub-mode (LSM_SINGLE) runs under: LTE_MODE.
        /// </summary>
        public enum LteMODES : byte
        {
            IDLE = DorvoNia.IDLE_MODE,
            SPECTRUM = DorvoNia.SPECTRUM_MODE,
            LTE = DorvoNia.LTE_MODE,
            LTE_SINGLE = DorvoNia.LTE_MODE
        }
    }
}
