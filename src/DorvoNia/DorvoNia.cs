/*
 * Drives a connected unit over a Portal connection. Each outgoing command is a small byte packet
 * whose first byte is a command code. Each incoming record is decoded by ProcessRecord, which
 * updates fields and raises spectrum, LTE and GPS events. Port_NewRecord then uses the same record
 * to send the next request: connecting runs firmware version, then serial number, then band data,
 * and a mode reply is followed by the frequency list, single frequency, single parameters or scan
 * data. Scan and frequency-list settings are saved through Save and read back through Restore, and
 * SpectrumParms recomputes the scan window in band steps.
 */
using System;
using System.Drawing;
using System.Runtime;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BumbleBee_Toughbook;

namespace DorvoNia
{
	/// <summary>
	/// Holds the unit's state as public fields shared with callers. Port_NewRecord is the only
	/// place that advances the request sequence. Most Set and Send methods write only when Port is
	/// not null.
	/// </summary>
	public class DorvoNia
	{
		/// <summary>
		/// Command codes are written as byte 0 of each outgoing packet.
		/// </summary>
		public const int  cmdGetFirmwareVersion       =   1;
		public const int  cmdGetSerialNumber          =   2;
		public const int  cmdSetMode                  =   3;
		public const int  cmdSetFrequency             =   4;
		public const int  cmdGetFrequency             =   5;
		public const int  cmdSetScanData              =   6;
		public const int  cmdGetBandData              =   7;
		public const int  cmdSetGPSPower              =   9;
		public const int  cmdGetBatteryLevel          =  10;
		public const int  cmdGetDiagBatteryData       =  11;
		public const int  cmdSetProcessingFlags       =  12;
		public const int  cmdSetLteFrequency          =  14;
		public const int  cmdGetLteFrequency          =  15;
		public const int  cmdSetSingleParameters      =  34;
		public const int  cmdSetLteBandwidth          =  35;
		public const int  cmdGetLteBandwidth          =  36;

		/// <summary>
		/// Each response code has the same value as the command it answers, which is why
		/// Port_NewRecord can switch on the cmd constants for replies. 16, 19, 25 and 33 have no
		/// command of their own and carry GPS, spectrum, LTE data or a frequency change.
		/// </summary>
		public const int  rspGetFirmwareVersion       =   1;
		public const int  rspGetSerialNumber          =   2;
		public const int  rspSetMode                  =   3;
		public const int  rspSetFrequency             =   4;
		public const int  rspGetFrequency             =   5;
		public const int  rspSetScanData              =   6;
		public const int  rspGetBandData              =   7;
		public const int  rspSetGPSPower              =   9;
		public const int  rspGetBatteryLevel          =  10;
		public const int  rspGetDiagBatteryData       =  11;
		public const int  rspSetProcessingFlags       =  12;
		public const int  rspSetLteFrequency          =  14;
		public const int  rspGetLteFrequency          =  15;
		public const int  rspGPSData                  =  16;
        public const int  rspSpectrumData             =  19;
        public const int  rspLteData                  =  25;
		public const int  rspLteFrequencyChanged      =  33;
		public const int  rspSetSingleParameters      =  34;
		public const int  rspSetLteBandwidth          =  35;
		public const int  rspGetLteBandwidth          =  36;

		/// <summary>
		/// Mode values are sent by SetMode and read back into CurrentMode; LTE_MODE and
		/// LTE_SINGLE_MODE are refined by SubMode.
		/// </summary>
		public const byte IDLE_MODE                   =   0;
		public const byte SPECTRUM_MODE               =   3;
		public const byte LTE_MODE                    =   8;
		public const byte LTE_SINGLE_MODE             =   9;

		/// <summary>
		/// In LTE_MODE, Port_NewRecord acts on FREQUENCY_LIST and SINGLE. In LTE_SINGLE_MODE it
		/// maps MULTIPATH to flag 1, INDSPEC to flag 2 and every other submode, LSM_ID included, to
		/// flag 0.
		/// </summary>
		public const byte LSM_FREQUENCY_LIST          =   0;
		public const byte LSM_SINGLE                  =   1;
		public const byte LSM_ID                      =   2;
		public const byte LSM_MULTIPATH               =   3;
		public const byte LSM_INDSPEC                 =   4;

		public const int  GPS_ON                      =   1;
		public const int  GPS_OFF                     =   0;

		/// <summary>
		/// Resource block counts per LTE bandwidth in kHz, the same pairs StoreLteBandwidth
		/// applies, e.g. 10000 kHz gives 50.
		/// </summary>
		public const short  RB_1400                    =   6;
		public const short  RB_3000                    =  15;
		public const short  RB_5000                    =  25;
		public const short  RB_10000                   =  50;
		public const short  RB_20000                   = 100;

		public const ushort FFT_3500					=   512;
		public const ushort FFT_5000				    =   512;
		public const ushort FFT_7000                    =  1024;
		public const ushort FFT_8750                    =  1024;
		public const ushort FFT_10000                   =  1024;

		/// <summary>
		/// Starts as the 20000 kHz / 100 block pair; ResourceBlocks changes only when a bandwidth
		/// reply matches one of the five known values.
		/// </summary>
		public short      ResourceBlocks              = 100;
		public ushort     LteBandwidth                = 20000;
		private const int NOISE_ARRAY_MAX             = 200;

		/// <summary>
		/// PendingMode is what was last requested. CurrentMode changes only when the unit's SetMode
		/// reply arrives, and that reply value drives the follow-up in Port_NewRecord.
		/// </summary>
		public byte   CurrentMode;
		public byte   PendingMode;
		public byte   SubMode;

		public bool   ClearWatermark;
		public bool   GPSError;

		public bool   ChannelListFlipped;
		public bool   Closing;
		public bool   GPSPowerIsOff;

		public LteData    LData;

		public Portal Port                            = null;
		public ushort   CurrentChannel                = 0;
		public bool     ItsAlive                      = false;
		public bool     SearchInProgress              = false;

		public int      AvgParm                       = 25;

		public byte     ReportedFrequencyListLength   = 0;
		public string   FirmwareVersion               = "Not Acquired";
		/// <summary>
		/// Fixed-size copies: StoreFirmwareVersion truncates to 16 chars, StoreSerialNumber always
		/// copies exactly 6.
		/// </summary>
		public char []  chFirmwareVersion             = new char [16];
		public string   SerialNumber                  = "Not Acquired";
		public char []  chSerialNumber                = new char [6];
		public string   MACString                     = "";

		public SpectrumData       SpecData            = new SpectrumData();
		public SpectrumParms      SpecParms           = new SpectrumParms();
		public GPSData            GpsData             = new GPSData();
		public RF                 Rf                  = new RF();
		/// <summary>
		/// Both arrays are sized by NOISE_ARRAY_MAX and zeroed together by InitializeNoiseData.
		/// </summary>
		public short [] Noise                         = new short [ NOISE_ARRAY_MAX ];
		public uint  [] Interval                      = new uint  [ NOISE_ARRAY_MAX ];
		/// <summary>
		/// Holds up to 50 step values from a frequency-list reply; only the first
		/// ReportedFrequencyListLength entries are current.
		/// </summary>
		public uint  [] ReportedFrequencyList         = new uint [ 50 ];

		public byte     Bandwidth                     = 10;
		public ushort   FFT                           = 1024;

		public ushort TcpPort	                      = 0;
		public string Unit_MAC                        = "";
		public string IP_Address                      = "";
		public string ConnectionDate                  = "";
		public string ConnectionTime                  = "";

		public bool PacketReceived                    = false;
		private byte RecID                            = 0;
		private byte [] RecData                       = null;
		private UInt32 RecLength                      = 0;
		private bool Connected                        = false;

		/// <summary>
		/// Set when a frequency-change record arrives; as a ManualResetEvent it stays signaled
		/// until Reset is called.
		/// </summary>
		public ManualResetEvent LteFreqChgEvent       = new ManualResetEvent( false );
		public ManualResetEvent LteDataEvent          = new ManualResetEvent( false );

		public bool SpectrumPktRcvd                   = false;
		public bool LtePktRcvd                        = false;
		public bool LteDataRcvd                       = false;
		public bool GpsPktRcvd                        = false;
        public string  OutputString                   = "";

		/// <summary>
		/// Creates a new Portal on each call and hooks NewRecord before Port.Connect, so every
		/// record from the connection reaches Port_NewRecord. The result is whatever Port.Connect
		/// returns.
		/// </summary>
		public bool Connect()
		{
			Port = new Portal();
			Port.NewRecord += new RecordEventHandler( Port_NewRecord );

			return( Port.Connect() );
		}

		public void Disconnect()
		{
			Port.Close();
		}

		/// <summary>
		/// Runs for each incoming record. ProcessRecord decodes it first, so fields such as
		/// CurrentMode already hold the reply's values when the switch below picks the next
		/// command. A -1 from ProcessRecord stops here, before logging and any follow-up.
		/// </summary>
		private void Port_NewRecord(object sender, RecordEventArgs e)
		{
			if ( ProcessRecord( e.ID, e.Data, e.Length ) == -1 )
				return;

			// Keeps the last record for logging.
			RecID   = (byte)e.ID;
			RecData = e.Data;
			RecLength = e.Length;

			// Records are logged only while the log is open, after they have been processed.
			if ( Log.LogStatus == Log.LS_OPEN ) 
				Log.Write( RecID, RecData, RecLength );

			// This switch is the request chain, e.g. firmware reply, then serial request, then
			// band data request.
			switch ( e.ID )
			{
				case cmdGetFirmwareVersion :
						// Connected is set on the firmware reply, the first step of the connect
						// sequence.
						this.Connected = true;

						GetSerialNumber();
					break;

				case cmdGetSerialNumber :
						GetBandData();
					break;

				case cmdSetMode :
					// Switches on CurrentMode, which ProcessRecord has just set from the reply's
					// first byte, not on PendingMode.
					switch ( this.CurrentMode )
					{
						case DorvoNia.LTE_MODE :
							switch ( this.SubMode )
							{
								case DorvoNia.LSM_FREQUENCY_LIST :
									SendFrequencyList();
									break;

								case DorvoNia.LSM_SINGLE :
									SendSingleFrequency();
									break;
							}
						break;

						case DorvoNia.LTE_SINGLE_MODE :
							switch ( this.SubMode )
							{
								case DorvoNia.LSM_MULTIPATH :
									// These flag values match the bits SetProcessingMode uses: 1
									// for multipath, 2 for ind_spec.
									SingleParms.Flags = 1;
									break;

								case DorvoNia.LSM_INDSPEC :
									SingleParms.Flags = 2;
									break;

								default :
									SingleParms.Flags = 0;
									break;
							}

							// Sent after Flags is set, so the packet carries the submode's flag.
							SendSingleParameters();
						break;

						case DorvoNia.SPECTRUM_MODE :
							// Restores saved scan settings and sends them to the unit.
							InitializeScanData();
							break;
					}
				break;

				case cmdSetLteFrequency :
					// After a frequency set, the list submode asks the unit for its list back, and
					// the single submode moves on to the bandwidth held in Settings.
					switch ( this.SubMode )
					{
						case DorvoNia.LSM_FREQUENCY_LIST :
							GetFrequencyList();
							break;

						case DorvoNia.LSM_SINGLE :
							//Set LTE Bandwidth:
							SetLteBandwidth( ( ushort)Settings.LteBandwidth );
							break;
					}
					break;

				case cmdGetLteFrequency :
					// Once the list reply is stored, the list sequence ends with a
					// processing-flags packet that has both flags off.
					SetProcessingMode( false, false );
					break;
			
				case cmdSetLteBandwidth :
					// The bandwidth is read back after setting, so StoreLteBandwidth updates
					// ResourceBlocks from the unit's own value.
					GetLteBandwidth();
					break;

			}
		}

		/// <summary>
		/// Decodes one record by ID into fields and raises events for spectrum, GPS and LTE data;
		/// unknown IDs only set PacketReceived. The local OutputString hides the field of the same
		/// name.
		/// </summary>
		public short ProcessRecord( int id, byte[]data, uint bytes )
		{
			short ret = 0;
			string OutputString;

			// Set for every record, whatever its ID.
			PacketReceived = true;

			switch ( id )
			{
				case rspGetFirmwareVersion :
					StoreFirmwareVersion( data, bytes );
					OutputString = "Firmware Version: " + this.FirmwareVersion + " ...";
                    Data.NewStatus(OutputString, Color.White);

					this.ItsAlive = true;
					break;

				case rspGetSerialNumber :
					StoreSerialNumber( data, bytes );
					OutputString = "Serial Number: " + this.SerialNumber + " ...";
                    Data.NewStatus(OutputString, Color.White);

					break;

				case rspSetMode :
					// The first data byte is the mode the unit reports.
					this.CurrentMode = data[ 0 ];
				    break;

				case rspSetFrequency :
					StoreCurrentFrequency( data, bytes );
					break;

				case rspSpectrumData :
					this.SpectrumPktRcvd = true;
					StoreSpectrumData( data, bytes );
					if ( this.SpecData != null )
						NewSpectrumData( SpecData );
					break;

				case rspGetBandData :
					StoreBandData( data, bytes );
				    break;

				case rspGetBatteryLevel :
					StoreBatteryLevel( data, bytes );
				    break;
			
				case rspSetGPSPower  :
					// A zero reply byte marks a GPS error; any other value clears it.
					if ( data[ 0 ] == 0 )
						GPSError = true;
					else
						GPSError = false;
				    break;

				case rspGPSData :
					this.GpsPktRcvd = true;
					StoreGPSData( data, bytes );
					if ( this.GpsData != null )
						NewGpsData( GpsData );
					break;

				case rspLteData :
					this.LtePktRcvd = true;
					this.LteDataRcvd = true;
					// A new LteData is made for each record, so handlers that keep an earlier one
					// are not changed by later loads. CurrentFrequency and CurrentIndex come from
					// Settings, as last set by a frequency-change record.
					LData = new LteData();
					LData.Load( data, bytes );
                    LData.CurrentFrequency = Settings.CurrentFrequency;
                    LData.CurrentIndex = Settings.FrequencyIndex;
					NewLteData( LData );
					break;

				case rspGetLteFrequency :
					StoreFrequencyList( data, bytes );
					break;

				case rspLteFrequencyChanged :
					this.LtePktRcvd = true;
					this.LteFreqChgEvent.Set();
					// Updates Settings.CurrentFrequency and FrequencyIndex, which the LteData
					// built next reads.
					StoreLteFrequency( data, bytes );
					LData = new LteData();
					LData.LoadFrequencyChange( Settings.FrequencyIndex, Settings.CurrentFrequency );
					NewLteData( LData );
					break;

				case rspGetLteBandwidth :
					StoreLteBandwidth( data, bytes );
					break;
			}
			
			return ret;
		}

		/// <summary>
		/// Reads the first two bytes as kHz and maps them to resource blocks. A value outside the
		/// five listed leaves ResourceBlocks unchanged but is still stored in LteBandwidth and
		/// Settings.
		/// </summary>
		private void StoreLteBandwidth( byte [] data, uint length )
		{
			LteBandwidth = BitConverter.ToUInt16( data, 0 );

			switch( LteBandwidth )
			{
				case 20000 :
					ResourceBlocks = 100;
					break;

				case 10000 :
					ResourceBlocks = 50;
					break;

				case 5000 :
					ResourceBlocks = 25;
					break;

				case 3000 :
					ResourceBlocks = 15;
					break;

				case 1400 :
					ResourceBlocks = 6;
					break;
			}

			// Settings keeps the unit's value, which the single-submode path in Port_NewRecord
			// sends back through SetLteBandwidth.
			Settings.LteBandwidth = LteBandwidth;
		}

		public void InitializeNoiseData()
		{
			for ( int i = 0; i < NOISE_ARRAY_MAX; i++ )
			{
				Noise   [ i ] = 0;
				Interval[ i ] = 0;
			}
		}

		/// <summary>
		/// One-byte request written without a Port null check, so Connect must have run first.
		/// </summary>
		public void GetFirmwareVersion()
		{
			byte [] pkt = new byte[ 1 ];

			pkt[ 0 ] = (byte)cmdGetFirmwareVersion;
			Port.Write( pkt, 1 );
		}

		/// <summary>
		/// Same one-byte form, sent by Port_NewRecord after the firmware reply.
		/// </summary>
		public void GetSerialNumber()
		{
			byte [] pkt = new byte [ 1 ];

			pkt[ 0 ] = (byte)cmdGetSerialNumber;
			Port.Write( pkt, 1 );
		}

		/// <summary>
		/// Sent after the serial-number reply; the reply loads Rf and hands it to SpecParms.
		/// </summary>
		public void GetBandData()
		{
			byte [] pkt = new byte [ 1 ];

			pkt[ 0 ] = (byte)cmdGetBandData;
			Port.Write( pkt, 1 );
		}

		/// <summary>
		/// Same one-byte form; the reply is decoded by StoreBatteryLevel.
		/// </summary>
		public void GetBatteryLevel()
		{
			byte[] pkt = new byte[ 1 ];

			pkt[ 0 ] = (byte)cmdGetBatteryLevel;
			Port.Write( pkt, 1 );
		}

		/// <summary>
		/// Two bytes, code then power flag; turning power off also sets Closing.
		/// </summary>
		public void SetGPSPower( byte power_on )
		{
			byte [] pkt = new byte [ 2 ];

			pkt[ 0 ] = DorvoNia.cmdSetGPSPower;
			pkt[ 1 ] = power_on;

			if ( power_on == 0 )
				this.Closing = true;

			if ( Port != null )
				Port.Write( pkt, 2 );
		}

		/// <summary>
		/// PendingMode records the request at once, while CurrentMode waits for the unit's reply.
		/// </summary>
		public void SetMode(byte mode)
		{
			byte [] pkt = new byte[ 2 ];

			pkt[ 0 ] = (byte)cmdSetMode;
			pkt[ 1 ] = mode;

			this.PendingMode = mode;

			if ( Port != null )
				Port.Write( pkt, 2 );
		}
		
		/// <summary>
		/// Three bytes: the code, then bw written by Toolbox.ToBytes from offset 1 into the two
		/// remaining bytes.
		/// </summary>
		public void SetLteBandwidth( ushort bw )
		{
			byte [] pkt = new byte[ 3 ];
			short offset = 0;

			pkt[ offset++ ] = (byte)DorvoNia.cmdSetLteBandwidth;

			Toolbox.ToBytes( bw, ref pkt , offset );
			
			if ( Port != null )
				Port.Write( pkt, 3 );
		}

		public void GetLteBandwidth()
		{
			byte [] pkt = new byte[ 1 ];

			pkt[ 0 ] = (byte)DorvoNia.cmdGetLteBandwidth;

			if ( Port != null )
				Port.Write( pkt, 1 );
		}

		/// <summary>
		/// Every trigger and scan setter changes SpecParms and then calls SetScanData, which sends
		/// the whole scan packet and saves it. TriggerWaiting stays true until a spectrum record
		/// flags trigger data.
		/// </summary>
		public void  SetTriggerOn()
		{
			SpecParms.SetTriggerOn();
			Settings.TriggerOn = true;
			Settings.TriggerWaiting = true;
			SetScanData();
		}

		public void SetTriggerOff()
		{
			SpecParms.SetTriggerOff();
			Settings.TriggerOn = false;
			Settings.TriggerWaiting = false;
			SetScanData();
		}

		public void SetTriggerLevel( short level )
		{
			SpecParms.SetTriggerValue( level );
			SetScanData();
		}

		public void SetTriggerDelay( ushort delay )
		{
			SpecParms.SetTriggerDelay( delay );
			SetScanData();
		}

		/// <summary>
		/// Both overloads only store into Settings.SingleFrequency; nothing is sent until
		/// SendSingleFrequency or SendSingleParameters runs.
		/// </summary>
		public void QueueFrequency( UInt32 frequency )
		{
			Settings.SingleFrequency = frequency;
		}

		/// <summary>
		/// The frequency is in MHz and is stored in MHz, as SendSingleFrequency reads it.
		/// </summary>
		public void QueueFrequency( double frequency )
		{
			Settings.SingleFrequency = frequency;
		}

		/// <summary>
		/// Packet is the code, a flag byte (bit 0 multipath, bit 1 ind_spec) and a zero byte; e.g.
		/// both true gives 0x03.
		/// </summary>
		public void SetProcessingMode( bool multipath, bool ind_spec )
		{
			byte [] pkt = new byte[ 3 ];
			pkt[ 0 ] = (byte)DorvoNia.cmdSetProcessingFlags;
			pkt[ 1 ] = pkt[ 2 ] = 0;

			if ( multipath )
				pkt[ 1 ] |= 0x01;

			if ( ind_spec )
				pkt[ 1 ] |= 0x02;

			if ( Port != null )
				Port.Write( pkt, 3 );
		}

		/// <summary>
		/// Only resets the count; old entries stay in Settings.Frequencies until AddFrequency
		/// overwrites them.
		/// </summary>
		public void ClearFrequencyList()
		{
			Settings.FrequencyCount = 0;
		}

		/// <summary>
		/// Returns -1 once 16 entries are held. Callers such as SendFrequencyList ignore the
		/// return, so extra entries are silently dropped.
		/// </summary>
		public int AddFrequency( double frequency )
		{
			if ( Settings.FrequencyCount == 16 )
				return ( -1 );

			Settings.Frequencies[ Settings.FrequencyCount ] = frequency;
			Settings.FrequencyCount++;

			return( 0 );
		}

		/// <summary>
		/// Builds the list only while FrequencyListChanged is false. It then sends the code, the
		/// count and four bytes per frequency, and saves each step and the count for the next run.
		/// </summary>
		public void SendFrequencyList()
		{
			short i = 0;
			uint freq;

			//If a saved scan list exists, fill the frequency list from it.  Otherwise, add a single
			//frequency to the frequency list.
			if ( Settings.FrequencyListChanged == false )
			{
				ClearFrequencyList();
				int count = this.RetrieveScanListCountRegistry();
				// With no saved list, 2490.0 MHz is the only entry.
				if ( count > 0 )
				{
					double freqMHz = 0.0;

					for ( int k = 0; k < count; k++ )
					{
						// Saved entries are step counts, e.g. 49800 * 0.05 = 2490.0.
						freqMHz = Math.Round( (double)( this.RetrieveScanListRegistry( k ) ) * 0.05, 2 );
						AddFrequency( freqMHz );
					}
				}
				else
					AddFrequency( 2490.0 );

				// From here on, later calls send Settings.Frequencies as it stands, including
				// edits made through AddFrequency.
				Settings.FrequencyListChanged = true;
			}

			i = 0;

			// 512 bytes is well above the largest packet: 16 entries give 2 + 16 * 4 = 66 bytes.
			byte [] pkt = new byte[ 512 ];
			pkt[ i++ ] = (byte)DorvoNia.cmdSetLteFrequency;
			pkt[ i++ ] = (byte)Settings.FrequencyCount;

			for (int k = 0;k < Settings.FrequencyCount; k++ )
			{
				// MHz to the nearest step: 2490.0 / 0.05 = 49800. The saved list holds steps, and the
				// restore path multiplies by 0.05 and rounds to the list's two decimals.
				freq = Rf.StepCount( Settings.Frequencies[ k ] );
				Toolbox.ToBytes( freq , ref pkt, i );
				i += 4;

				this.UpdateScanListRegistry( k, freq );
			}

			this.UpdateScanListCountRegistry( Settings.FrequencyCount );

			// Length is i, e.g. 6 bytes for one frequency.
			if ( Port != null )
				Port.Write( pkt, (uint)i );
		}
		
		/// <summary>
		/// Six bytes: the code, a count of 1, and the queued frequency's step count.
		/// </summary>
		public void SendSingleFrequency()
		{
			short i = 0;
			byte [] pkt = new byte[ 16 ];
			pkt[ i++ ] = (byte)DorvoNia.cmdSetLteFrequency;
			pkt[ i++ ] = 1;

			uint freq = Rf.StepCount( Settings.SingleFrequency );
			Toolbox.ToBytes( freq, ref pkt, i );

			i += 4;

			if ( Port != null )
				Port.Write( pkt, (uint)i );
		}

		/// <summary>
		/// Twelve bytes: code (1), step count (4), sector (1), group (2), cyclic prefix (1),
		/// multiplex type (1), flags (2).
		/// </summary>
		public void SendSingleParameters()
		{
			short i = 0;

			byte [] pkt = new byte[ 16 ];
			pkt[ i++ ] = (byte)DorvoNia.cmdSetSingleParameters;

			uint freq = Rf.StepCount( Settings.SingleFrequency );
			Toolbox.ToBytes( freq, ref pkt, i );

			i += 4;

			//Sector:
			pkt[ i++ ] = SingleParms.Sector;

			//Group:
			Toolbox.ToBytes( SingleParms.Group, ref pkt, i );
			i += 2;

			//Cyclic Prefix:
			pkt[ i++ ] = SingleParms.CyclicPrefix;

			//Multiplex Type:
			pkt[ i++ ] = SingleParms.MultiplexType;

			//Processing Flags:
			Toolbox.ToBytes( SingleParms.Flags, ref pkt, i);
			i += 2;

			if ( Port != null )
				Port.Write( pkt, (uint)i );
		}
		
		/// <summary>
		/// Sends just the one code byte.
		/// </summary>
		public void GetFrequencyList()
		{
			byte [] pkt = new byte[ 2 ];

			pkt[ 0 ] = (byte)DorvoNia.cmdGetLteFrequency;

			if ( Port != null )
				Port.Write( pkt, 1 );
		}

		/// <summary>
		/// Each Save call opens and closes the store; the write is skipped when Open does not
		/// return 0.
		/// </summary>
		private void UpdateScanListCountRegistry( int value )
		{
			if ( Save.Open() == 0 )
			{
				string token = "ScanListCount";

				Save.Value( token, value );
				Save.Close();
			}
		}

		/// <summary>
		/// Returns 0 when the store cannot be opened, and 0 is also the default passed to
		/// Restore.Value; SendFrequencyList reads 0 as no saved list.
		/// </summary>
		private int RetrieveScanListCountRegistry()
		{
			int ret = 0;

			if ( Restore.Open() == 0 )
			{
				string token = "ScanListCount";

				ret = Restore.Value( token, 0 );
				Restore.Close();
			}

			return( ret );
		}

		/// <summary>
		/// Keys are ScanList followed by the index, e.g. ScanList0, and hold step counts.
		/// </summary>
		private void UpdateScanListRegistry( int index, uint value )
		{
			if ( Save.Open() == 0 )
			{
				string token = "ScanList" + index.ToString();

				Save.Value( token, value );
				Save.Close();
			}
		}

		private int RetrieveScanListRegistry( int index )
		{
			int ret = 0;

			if ( Restore.Open() == 0 )
			{
				string token = "ScanList" + index.ToString();

				ret = Restore.Value( token, 0 );
				Restore.Close();
			}

			return( ret );
		}

		/// <summary>
		/// Divides the step by 5 to get MHz and maps it to a channel. 2484 gives 14; below 3000
		/// uses (MHz - 2407) / 5, e.g. 2412 gives 1; 5000 and up uses (MHz - 5000) / 5, e.g. 5180
		/// gives 36; 3000 to 4999 gives 1.
		/// </summary>
		public ushort StepToChannel( uint s )
		{
			uint mhz = s / 5;
			ushort ret;

			if ( mhz < 3000 )
				if ( mhz == 2484 )
					ret = 14;
				else
					ret = (ushort)( ( mhz - 2407 ) / 5 );
			else
				if ( mhz >= 5000 )
					ret = (ushort)( ( mhz - 5000 ) / 5 );
				else
					ret = 1;

			return( ret );
		}

		/// <summary>
		/// Reads each saved scan setting with a default. If the saved window fails Validate, it
		/// falls back to the first band's midpoint and half-width. It then always sends and
		/// re-saves through SetScanData, even when Restore could not be opened.
		/// </summary>
		public void InitializeScanData()
		{
			if ( Restore.Open() == 0 )
			{
				SpecParms.TriggerPower = Restore.Value( "ScanData_TrigPower", (short)-80 );
				SpecParms.TriggerDelay = Restore.Value( "ScanData_TrigDelay", (ushort)0 );
				SpecParms.RefLevel     = Restore.Value( "ScanData_RefLevel",  (short)-70 );
				SpecParms.Ranges       = (byte)Restore.Value( "ScanData_Ranges", 1 );

				// E.g. a band of 48000 to 50000 steps gives a start of 49000 and 1000 bins; band
				// data must be loaded, since CBand[0] is read.
				uint defaultStart = ( SpecParms.Rf.CBand[ 0 ].Start + SpecParms.Rf.CBand[ 0 ].Stop ) / 2;
				uint defaultBins  = ( SpecParms.Rf.CBand[ 0 ].Stop  - SpecParms.Rf.CBand[ 0 ].Start ) / 2;

				SpecParms.StartBin     = (uint)Restore.Value( "ScanData_StartBin",     (int)defaultStart );
				SpecParms.NumberOfBins = (uint)Restore.Value( "ScanData_NumberOfBins", (int)defaultBins );

				if ( SpecParms.Validate() == -1 )
				{
					SpecParms.StartBin     = defaultStart;
					SpecParms.NumberOfBins = defaultBins;
				}

				short trigger = Restore.Value( "ScanData_Trigger", (short)0 );
				if ( trigger != 0 )
					SpecParms.Trigger = true;
				else
					SpecParms.Trigger = false;

				// Stride is forced to 1 and not restored, matching the fixed 1 that SetScanData
				// saves.
				SpecParms.Stride  = 1;
				SpecParms.Samples = Restore.Value( "ScanData_Samples", (ushort)800 );
				SpecParms.ResBW   = Restore.Value( "ScanData_ResBW",   (ushort)100 );

				Restore.Close();
			}

			SetScanData();
		}

		/// <summary>
		/// Byte 0 is the code. CreatePacket fills from offset 1 and returns the end, 22 with the
		/// current layout. ResBW is saved but not sent.
		/// </summary>
		public void SetScanData()
		{
			byte [] pkt = new byte[ 32 ];
			int end = SpecParms.CreatePacket( ref pkt, 1 );

			pkt[ 0 ] = (byte)DorvoNia.cmdSetScanData;

			if ( Port != null )
				Port.Write( pkt, (uint)end );

			if ( Save.Open() == 0 )
			{
				Save.Value( "ScanData_Flags",     SpecParms.Flags );
				Save.Value( "ScanData_TrigPower", SpecParms.TriggerPower );
				Save.Value( "ScanData_TrigDelay", SpecParms.TriggerDelay );

				if ( SpecParms.Trigger )
					Save.Value( "ScanData_Trigger", 1 );
				else
					Save.Value( "ScanData_Trigger", 0 );

				Save.Value( "ScanData_RefLevel",     SpecParms.RefLevel );
				Save.Value( "ScanData_Ranges",       (short)SpecParms.Ranges );
				Save.Value( "ScanData_StartBin",     (int)SpecParms.StartBin );
				Save.Value( "ScanData_NumberOfBins", (int)SpecParms.NumberOfBins );
				Save.Value( "ScanData_Stride",       1 );
				Save.Value( "ScanData_Samples",      SpecParms.Samples );
				Save.Value( "ScanData_ResBW",        SpecParms.ResBW );
				Save.Close();
			}
		}

		public double SetCenterFrequency( double frequency )
		{
			SpecParms.SetCenterFrequency( frequency );
			SetScanData();

			return( 0.0 );
		}

		public double SetSpan( double frequency )
		{
			SpecParms.SetSpan( frequency );
			SetScanData();

			return( 0.0 );
		}

		public double SetStart( double frequency )
		{
			SpecParms.SetStart( frequency );
			SetScanData();

			return( 0.0 );
		}

		public double SetStop( double frequency )
		{
			SpecParms.SetStop( frequency );
			SetScanData();

			return( 0.0 );
		}

		public int SetResBW( ushort resbw )
		{
			SpecParms.SetResBW( resbw );
			SetScanData();

			return( 0 );
		}

		public int SetRefLvl( short reflvl )
		{
			SpecParms.SetRefLvl( reflvl );
			SetScanData();

			return( 0 );
		}

		/// <summary>
		/// Decodes length bytes as ASCII into the string; the char array gets at most its 16
		/// characters.
		/// </summary>
		private void StoreFirmwareVersion( byte [] data, uint length )
		{
			FirmwareVersion = Encoding.ASCII.GetString( data, 0, (int)length );
			FirmwareVersion.CopyTo( 0, chFirmwareVersion, 0, Math.Min( FirmwareVersion.Length, chFirmwareVersion.Length ) );
		}

		/// <summary>
		/// Always reads 6 bytes, whatever length says.
		/// </summary>
		private void StoreSerialNumber( byte [] data, uint length )
		{
			SerialNumber = Encoding.ASCII.GetString( data, 0, 6 );
			SerialNumber.CopyTo( 0, chSerialNumber, 0, 6 );
		}

		/// <summary>
		/// Reads the first four bytes as a step count and keeps only the derived channel number.
		/// </summary>
		private void StoreCurrentFrequency( byte [] data, uint length )
		{
			CurrentChannel = StepToChannel( System.BitConverter.ToUInt32( data, 0 ) );
		}

		/// <summary>
		/// A record with TriggerData ends the wait that SetTriggerOn started.
		/// </summary>
		private void StoreSpectrumData( byte [] data, uint length )
		{
			if ( SpecData != null )
			{
				SpecData.Load( data, length );

				if ( SpecData.TriggerData == true )
					Settings.TriggerWaiting = false;
			}
		}

		/// <summary>
		/// Converts 0.05 MHz steps to MHz, for example 49800 * 0.05 = 2490.0, rounded to the list's
		/// two decimals so that exact double equality matches it. The last matching entry wins. If
		/// nothing matches, FrequencyIndex keeps its previous value.
		/// </summary>
		private void StoreLteFrequency( byte [] data, uint length )
		{
			Settings.CurrentFrequency = Math.Round( (double)( BitConverter.ToUInt32( data, 0 ) ) * 0.05, 2 );

			for ( byte index = 0; index < Settings.FrequencyCount; index++ )
			{
				if ( Settings.Frequencies[ index ] == Settings.CurrentFrequency )
					Settings.FrequencyIndex = index;
			}
		}

		/// <summary>
		/// Bounds the count by the first byte, the 50-entry array and the bytes present; e.g.
		/// length 9 with a count of 5 allows (9 - 1) / 4 = 2 entries. An empty record sets the
		/// length to 0.
		/// </summary>
		private void StoreFrequencyList( byte [] data, uint length )
		{
			int offset = 0;
			int available = (int)Math.Min( length, (uint)data.Length );

			if ( available < 1 )
			{
				ReportedFrequencyListLength = 0;
				return;
			}

			int count = data[ offset++ ];
			count = Math.Min( count, ReportedFrequencyList.Length );
			count = Math.Min( count, ( available - offset ) / 4 );

			ReportedFrequencyListLength = (byte)count;

			for ( byte index = 0; index < ReportedFrequencyListLength; index++ )
			{
				ReportedFrequencyList[ index ] = BitConverter.ToUInt32( data, offset );

				offset += 4;
			}
		}

		private void DebugLteData( byte [] data, uint length )
		{
		}
		
		/// <summary>
		/// Layout: flags at byte 0, then 16-bit percent at 1, battery voltage at 3 and supply
		/// voltage at 5, so 7 bytes are needed. A low battery closes the port and shows two
		/// blocking message boxes.
		/// </summary>
		private void StoreBatteryLevel( byte [] data, uint length )
		{
			Battery.Flags = data[ 0 ];

			Battery.Percent = BitConverter.ToUInt16( data, 1 );
			Battery.BatteryVoltage = BitConverter.ToUInt16( data, 3 );

			Battery.LoadSupplyVoltage( BitConverter.ToUInt16( data, 5 ) );

			if ( Battery.Low == true )
			{
				Port.Close();
				MessageBox.Show( "MidaVex Battery Low, Hardware Shut Down!" );
				MessageBox.Show( "Restart application after charging battery or connecting A/C power source." );
			}
		}
		
		/// <summary>
		/// External power always gives lime and "A/C". Otherwise below 10 is red, 10 to 29 yellow
		/// and 30 and up lime, e.g. 25 gives yellow and "25%".
		/// </summary>
		public void ToPowerString( out string s, out Color c )
		{
			if ( !Battery.ExtPower )
			{
				if ( Battery.Percent < 10 )
					c = Color.Red ;
				else
					if ( Battery.Percent < 30 )
						c = Color.Yellow;
					else
						c = Color.Lime;

				s = Battery.Percent.ToString() + "%";
			}
			else
			{
				c = Color.Lime;
				s = "A/C";
			}
		}

		/// <summary>
		/// Band data must arrive before any SpecParms method that reads Rf; Validate returns -1
		/// until then.
		/// </summary>
		private void StoreBandData( byte [] data, uint length )
		{
			Rf.Load( data, length );

			SpecParms.LoadRf( ref Rf );
		}

		/// <summary>
		/// Each band becomes "[ low - high MHz ]" with steps multiplied by 0.05, e.g. 48000 to
		/// 50000 gives [ 2400 - 2500 MHz ], all wrapped in "( " and " )".
		/// </summary>
		public string ToBandString()
		{
			string s = "( ";
			double low;
			double high;

			for( int i = 0; i < Rf.CBands; i++ )
			{
				low  = (double)Rf.CBand[ i ].Start * 0.05;
				high = (double)Rf.CBand[ i ].Stop  * 0.05;

				s += "[ " + low.ToString() + " - " + high.ToString() + " MHz ]";
			}

			s += " )";

			return( s );
		}

		private void StoreGPSData( byte[] data, uint length )
		{
			GpsData.Load( data, length );
		}

		/// <summary>
		/// These raisers call handlers synchronously inside ProcessRecord, before Port_NewRecord
		/// logs the record or sends the next command.
		/// </summary>
		public event SpectrumDataHandler OnSpectrumData;

		protected virtual void NewSpectrumData( SpectrumData sd )
		{
			if ( OnSpectrumData != null )
				OnSpectrumData( this, sd );
		}

		public event LteDataHandler OnLteData;

		protected virtual void NewLteData( LteData ld )
		{
			if ( OnLteData != null )
				OnLteData( this, ld );
		}

		public event GpsDataHandler OnGpsData;

		protected virtual void NewGpsData( GPSData gd )
		{
			if ( OnGpsData != null )
				OnGpsData( this, gd );
		}
	}

//CLASSES:
public class SpectrumParms
{
	/// <summary>
	/// Keeps the scan window as StartBin, NumberOfBins and Stride in band steps. TriggerDelay and
	/// the fields from Flags to Samples are serialized by CreatePacket.
	/// </summary>
	public ushort TriggerDelay = 0;

	public bool Trigger = false;

	//Band Data from server:
	public RF Rf = null;

	//Specific parameters sent to server:
	public uint CenterHz = 2450000000;
	public uint SpanHz   = 100000000;
	public uint StartHz  = 2400000000;
	public uint StopHz   = 2500000000;

	/// <summary>
	/// Default flags 12 leave the trigger bits (0x0003) clear.
	/// </summary>
	public ushort Flags        = 12;
	public short  TriggerPower = -20;
	public short  RefLevel     = -70;
	public byte	  Ranges       = 1;
	public uint   StartBin     = 48000;
	public uint	  NumberOfBins = 2000;
	public ushort Stride       = 1;
	public ushort Samples      = 800;
	public ushort ResBW        = 100;

	public SpectrumParms()
	{
	}

	public SpectrumParms( SpectrumParms sp )
	{
	}

	public void LoadRf( ref RF rf )
	{
		Rf = rf;
	}

	/// <summary>
	/// Converts a step count to Hz through Rf.MHz; the cast to long truncates toward zero.
	/// </summary>
	public long Hz( uint step )
	{
		return( (long)( Rf.MHz( step ) * 1000000.0) );
	}

	/// <summary>
	/// Returns -1 when no band data is loaded, or when the window's start or end, each divided by
	/// 4, is out of band. E.g. 48000 + 2000 * 1 = 50000 gives an end of 12500 to check.
	/// </summary>
	public int Validate()
	{
		if ( Rf == null )
			return( -1 );

		if ( Rf.InBand( StartBin / 4 ) == false )
			return( -1 );

		uint stop = ( StartBin + NumberOfBins * Stride ) / 4;
		if ( Rf.InBand( stop ) == false )
			return( -1 );

		return( 0 );
	}

	/// <summary>
	/// Writes from offset: flags, trigger power, trigger delay and ref level (2 bytes each), ranges
	/// (1), start bin and bin count (4 each), stride and samples (2 each). Returns offset + 21,
	/// e.g. 22 from 1.
	/// </summary>
	public int CreatePacket( ref byte[] data, short offset )
	{
		short i = offset;

		Toolbox.ToBytes( Flags,        ref data, i );
		i += 2;
		Toolbox.ToBytes( TriggerPower, ref data, i );
		i += 2;
		Toolbox.ToBytes( TriggerDelay, ref data, i );
		i += 2;
		Toolbox.ToBytes( RefLevel, ref data, i );
		i += 2;

		data[ i++ ] = Ranges;
		Toolbox.ToBytes( StartBin,     ref data, i); i += 4;
		Toolbox.ToBytes( NumberOfBins, ref data, i); i += 4;

		Toolbox.ToBytes( Stride,       ref data, i); i += 2;
		Toolbox.ToBytes( Samples,      ref data, i); i += 2;

		return( i );
	}

	/// <summary>
	/// Normalizes the requested center and keeps the current span, narrowed to fit both sides, then
	/// centers the bins. E.g. a 2000-step span at stride 1 gives StartBin = center - 1000.
	/// </summary>
	public void SetCenterFrequency( double RequestedCenter )
	{
		double AvailableCenter = Rf.Normalize( RequestedCenter, 1.0 );
		double OldSpan         = Rf.MHz( NumberOfBins * Stride );
		double NewSpan         = AdjustSpan( AvailableCenter, OldSpan );

		uint NewCenter = Rf.StepCount( AvailableCenter );

		NumberOfBins = Rf.StepCount( NewSpan ) / Stride;
		StartBin     = NewCenter - ( NumberOfBins / 2 * Stride );
	}

	/// <summary>
	/// Low and High are the distances from the center to the normalized edges. The span is cut to
	/// twice the smaller one when that is less than OldSpan, so the window stays symmetric around
	/// the center.
	/// </summary>
	public double AdjustSpan( double NewCenter, double OldSpan )
	{
		double NewStart = Rf.Normalize( ( NewCenter - OldSpan / 2 ), 0 );
		double NewStop  = Rf.Normalize( ( NewCenter + OldSpan / 2 ), 0 );
		double Low      = NewCenter - NewStart;
		double High     = NewStop   - NewCenter;
		double NewSpan  = OldSpan;

		if ( ( Low * 2 ) < NewSpan )
			NewSpan = ( Low * 2 );

		if ( ( High * 2 ) < NewSpan )
			NewSpan = ( High * 2 );

		return( NewSpan );
	}

	/// <summary>
	/// Bits 0 and 1 of Flags are the trigger bits; turning the trigger off clears only them, with
	/// 0xfffc.
	/// </summary>
	public void SetTriggerOn()
	{
		Flags |= 0x0003;
		Trigger = true;
	}

	public void SetTriggerOff()
	{
		Flags &= 0xfffc;
		Trigger = false;
	}

	public void SetTriggerValue( short power )
	{
		TriggerPower = power;
	}

	public void SetTriggerDelay( ushort delay )
	{
		TriggerDelay = delay;
	}

	/// <summary>
	/// CurStart holds the current center (start plus half the span), which stays fixed while
	/// AdjustSpan narrows the requested span to fit.
	/// </summary>
	public void SetSpan( double RequestedSpan )
	{
		double CurSpan  = Rf.MHz( NumberOfBins * Stride );
		double CurStart = Rf.MHz( StartBin ) + CurSpan / 2;
		double NewSpan  = AdjustSpan( CurStart, RequestedSpan );
		uint NewCenter  = Rf.StepCount( CurStart );

		NumberOfBins = Rf.StepCount( NewSpan );
		StartBin     = NewCenter - ( NumberOfBins  / 2 );
	}

	/// <summary>
	/// AdjustStop keeps the stop at least 2 MHz above the new start, and the bin count is the
	/// difference in steps. E.g. if StepCount gives 48000 and 50000, bins are 2000.
	/// </summary>
	public void SetStart( double RequestedStart )
	{
		//Get requested start frequency:

		double NewStart = Rf.Normalize( RequestedStart, 0, 2 );

		//Adjust stop based on new start:
		double NewStop = this.AdjustStop( NewStart );

		//Set start and number of steps:
		StartBin = Rf.StepCount( NewStart );
		NumberOfBins=Rf.StepCount( NewStop ) - StartBin;
	}

	/// <summary>
	/// Takes the lower of the current start and the new stop minus 2 MHz, so a stop set close to
	/// the start pushes the start down.
	/// </summary>
	public double AdjustStart( double NewStop )
	{
		double CurStart = Rf.MHz( StartBin );
		double RequestedStart = Rf.Normalize( NewStop - 2, 0, 2 );
		double ret = Math.Min( RequestedStart, CurStart );

		return( ret );
	}

	/// <summary>
	/// Takes the higher of the current stop and the new start plus 2 MHz, so a start set close to
	/// the stop pushes the stop up.
	/// </summary>
	public double AdjustStop( double NewStart )
	{
		double CurStop = Rf.MHz( StartBin + NumberOfBins );
		double RequestedStop = Rf.Normalize( NewStart + 2, 2, 0 );
		double ret = Math.Max( RequestedStop, CurStop );

		return( ret );
	}

	public void SetStop( double RequestedStop )
	{
		double NewStop  = Rf.Normalize( RequestedStop, 2, 0 );
		double NewStart = this.AdjustStart( NewStop );

		StartBin   = Rf.StepCount( NewStart );
		NumberOfBins = Rf.StepCount( NewStop ) - StartBin;
	}

	/// <summary>
	/// ResBW is stored as given even when it is not one of the five known values, while Samples
	/// then falls back to 1600.
	/// </summary>
	public void SetResBW( ushort value )
	{
		Samples = ResBW_To_Samples( value );
		ResBW   = value;
	}

	public void SetRefLvl( short value )
	{
		RefLevel = value;
	}

	/// <summary>
	/// Inverse of ResBW_To_Samples for the five known pairs; any other sample count maps to 50.
	/// </summary>
	internal static ushort Samples_To_ResBW( int value )
	{
		ushort ret;

		switch ( value )
		{
			case 80:
				ret = 1000;
				break;

			case 160:
				ret = 500;
				break;

			case 267:
				ret = 300;
				break;

			case 800:
				ret = 100;
				break;

			case 1600:
				ret = 50;
				break;

			default:
				ret = 50;
				break;
		}

		return( ret );
	}

	private ushort ResBW_To_Samples( int value )
	{
		ushort ret;

		switch ( value )
		{
			case 1000:
				ret = 80;
				break;

			case 500:
				ret = 160;
				break;

			case 300:
				ret = 267;
				break;

			case 100:
				ret = 800;
				break;

			case 50:
				ret = 1600;
				break;

			default:
				ret = 1600;
				break;
		}

		return( ret );
	}
}

public class BandCls
{
    public uint Start;
    public uint Stop;
};
}
