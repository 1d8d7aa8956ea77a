/*
 * Holds one cell's measurement state and fills it from a byte buffer of tagged records. Load
 * clears the four loaded flags and walks the records. By each record's ID it fills the basic
 * parameters, the 64-entry impulse response Mp or the 64-entry spectrum Spec, and sets the
 * matching flag. LoadFrequencyChange and LoadRB set values that come from outside the buffer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DorvoNia
{
    public class LteData // 小区参数
    {
        #region Protocol Stack
        /// <summary>
        /// Load's switch matches these record IDs. A record with any other ID is skipped whole by
        /// its length.
        /// </summary>
        const ushort EID_BASIC_INFO = 0X0001;
        const ushort EID_MULTIPATH = 0X0002;
        const ushort EID_IND_SPEC = 0x0003;
        #endregion
        #region Cyclic Prefix
        public const int CP_NORMAL = 0;
        public const int CP_EXTENDED = 1;
        #endregion
        #region Division Methods
        public const int MT_TDD = 0;
        public const int MT_FDD = 1;
        #endregion
        public byte Sector;                              //  扇区号
        public ushort Group;                             //  分组号
        public ushort ID;							     //  小区标识
        public byte ExtendedCP;							 //  循环前缀
        public byte MultiplexType;						 //  双工模式
        public short SS_Total;							 //  总Ec/Lo
        public short SS_Corr;							 //  经过Co修正后的Ec/Lo
        public short RSSP;								 //  接收信号强度
        public short RSSI;								 //  接收频带信号强度
        public short RSRQ;							     //  接收频率质量
        /// <summary>
        /// Load never writes Bandwidth, and RB changes only through LoadRB, so both keep these
        /// defaults until then.
        /// </summary>
        public ushort Bandwidth = 20000;	             //  带宽
        public ushort RB = 100;							 //  资源块
        /// <summary>
        /// Both arrays have 64 entries, which is the bound of the read loops in Load.
        /// </summary>
        public Complex[] Mp = new Complex[64];			 //  CIR
        public short[] Spec = new short[64];			 //  频谱
        /// <summary>
        /// Sum of the Spec values read from the last spectrum record. As an int, 64 values of up to
        /// 32767 each cannot overflow it.
        /// </summary>
        public int SpecTotal;
		public bool FrequencyChange;					 //  段号变化标志
		public bool BasicInfoLoaded;					 //  小区参数标志
		public bool MultipathLoaded;					 //  CIR标志
		public bool SpectrumLoaded;					     //  频谱标志
		public ushort CurrentIndex;						 //  段号
		public double CurrentFrequency;					 //  频率

        /// <summary>
        /// Copies the basic parameters, the frequency state and two of the loaded flags.
        /// SpectrumLoaded, Spec, SpecTotal, Bandwidth and RB keep their defaults. Mp gets fresh
        /// zero values rather than the source's.
        /// </summary>
        public LteData(LteData ld)  // 拷贝
        {
            Sector = ld.Sector;		
			Group = ld.Group;		
			ID = ld.ID;			
			ExtendedCP = ld.ExtendedCP;		
			MultiplexType = ld.MultiplexType;	
			SS_Total = ld.SS_Total;			
			SS_Corr = ld.SS_Corr;			
			RSSP = ld.RSSP;			
			RSSI = ld.RSSI;			
			RSRQ = ld.RSRQ;				
			FrequencyChange = ld.FrequencyChange;		
			CurrentIndex = ld.CurrentIndex;		
			CurrentFrequency = ld.CurrentFrequency;
			BasicInfoLoaded = ld.BasicInfoLoaded;
			MultipathLoaded = ld.MultipathLoaded;
            for (int i = 0; i < 64; i++)
            {
                Mp[i] = new Complex(0, 0);
            }
        }

        public LteData()
        {
           
            for (int i = 0; i < 64; i++)
            {
                Mp[i] = new Complex(0, 0);
            }
        }

        /// <summary>
        /// Load resets FrequencyChange to false, so call this after Load for the flag to survive.
        /// </summary>
        public void LoadFrequencyChange(ushort index, double frequency)
		{
			FrequencyChange = true;
			CurrentIndex = index;
			CurrentFrequency = frequency;
		}

		public void LoadRB(ushort rb)
		{
			RB = rb;
		}

		/// <summary>
		/// Parses a run of tagged records, each a 2-byte ID, a 2-byte length, then a payload.
		/// BitConverter reads in machine byte order, so the record is taken as little-endian on
		/// Windows. After each record the cursor moves on by EL, whatever the case consumed.
		/// </summary>
		public void Load(byte[] data, uint length)
		{
			// Every call starts with all flags false, so a flag is true only if the current buffer
			// held that kind of record.
			FrequencyChange = false;
			BasicInfoLoaded = false;		// 小区参数
			MultipathLoaded = false;		// CIR
			SpectrumLoaded = false;         // 频谱

            try
            {
                int p = 0;
                ushort EID = 0, EL = 0;
                ushort i;
                
                while (p < length)
                {
                    // The checks below stop the walk when no byte would remain after the ID or the
                    // length, so a truncated trailing header is ignored.
                    EID = BitConverter.ToUInt16(data, p);
                    p += 2;
                    if (p >= length)
                    {
                        break;
                    }
                    EL = BitConverter.ToUInt16(data, p);
                    p += 2;
                    if (p >= length)
                    {
                        break;
                    }
                    // Clamps the record end to the buffer. For a record at offset 0 with EL 256
                    // and length 200, the payload starts at 4 and end is 200.
                    int end = (int)Math.Min(p + EL, length);
                    switch (EID)
                    {
                        case LteData.EID_BASIC_INFO:                       // 小区参数
                            // The payload takes 15 bytes: 1 for the sector, 2 for the group, 1
                            // each for CP and duplex, then five 16-bit signal values of 2 bytes
                            // each.
                            if (EL >= 15)
                            {
                                BasicInfoLoaded = true;
                                Sector = data[p];                       // 扇区号
                                p++;
                                Group = BitConverter.ToUInt16(data, p); // 分组号
                                p += 2;
                                // For Group 5 and Sector 2 the ID is 17. The int result is cast to
                                // ushort, so a large Group wraps: Group 30000 with Sector 0 gives
                                // 90000, stored as 24464.
                                ID = (ushort)((Group * 3) + Sector);	// 小区标识
                                ExtendedCP = data[p];	                // 循环前缀
                                p += 1;
                                MultiplexType = data[p];                // 双工模式
                                p += 1;
                                SS_Total = BitConverter.ToInt16(data, p);// 总Ec/Lo
                                p += 2;
                                SS_Corr = BitConverter.ToInt16(data, p);// 经过Co修正后的Ec/Lo
                                p += 2;
                                RSSP = BitConverter.ToInt16(data, p);	// 接收信号强度
                                p += 2;
                                RSSI = BitConverter.ToInt16(data, p);   // 接收频带信号强度
                                p += 2;
                                RSRQ = BitConverter.ToInt16(data, p);   // 接收频率质量
                                p += 2;
                            }
                            break;
                        case LteData.EID_MULTIPATH:
                            MultipathLoaded = true;
                            // Holds 64 pairs of 16-bit re/im values, 256 bytes in all. A short
                            // record stops the loop and leaves the later entries as they were.
                            for (i = 0; i < 64; i++)                         // CIR
                            {
                                Mp[i].re = BitConverter.ToInt16(data, p);
                                p += 2;
                                // A break here, right after re, leaves that entry's im from the
                                // previous load.
                                if (p > end - 1)
                                {
                                    break;
                                }
                                Mp[i].im = BitConverter.ToInt16(data, p);
                                p += 2;
                                if (p > end - 1)
                                {
                                    break;
                                }
                            }
                            break;
                        case LteData.EID_IND_SPEC:
                            SpectrumLoaded = true;
                            // SpecTotal restarts at zero here, but Spec entries past the last
                            // value read keep their old values.
                            SpecTotal = 0;
                            for (i = 0; i < 64; i++)                         // 频谱
                            {
                                Spec[i] = BitConverter.ToInt16(data, p);
                                SpecTotal += Spec[i];
                                p += 2;
                                if (p > end - 1)
                                {
                                    break;
                                }
                            }
                            break;
                        default:
                            break;

                    }	// switch
                    // When EL runs past length, end equals length and the while loop ends.
                    p = end;
                }	// while
            }
            catch
            {
                // Any exception lands here, such as BitConverter finding fewer than two bytes left
                // in data. Fields and flags set before it keep their values, and the rest of the
                // buffer is skipped.
                MessageBox.Show("Lte Data Processing Error.");
            }
		}	
    }
}
