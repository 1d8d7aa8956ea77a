/*
 * Talks to one FTDI USB serial device through the D2XX driver. Connect scans the driver's device
 * list for a fixed ID, opens a match and sets it to 57600 baud, 8 data bits, 1 stop bit, no parity
 * and no flow control, raising RTS last. The handle it stores is used by Read, Write and Close.
 * Read takes whatever is queued, up to a limit, and Write sends a buffer. Close drops RTS and then
 * closes the handle.
 */
using System;
using FTD2XX_NET;
using System.Windows.Forms;

namespace BumbleBee_Toughbook
{
    class USB
    {
        /// <summary>
        /// Compared with the ID field of each entry in the driver's device list.
        /// </summary>
        private const uint YELLOW_JACKET_ID = 0x09D60501;
        private const uint BAUD_RATE = 57600;

        /// <summary>
        /// Set by FTD2XX.Open in Connect and usable only after Connect returns true.
        /// </summary>
        private IntPtr ftHandle = new IntPtr();

        public USB()
        {
        }

        public bool Connect()
        {
            FTD2XX.DeviceListInfoNode[] ftdiDeviceList;
            uint ftdevices = 0;
            
            FTD2XX.GetDeviceInfoList(out ftdiDeviceList, ref ftdevices);


            // If opening one matching device fails, the scan moves on to later matches.
            for (uint i = 0; i < ftdiDeviceList.Length; i++)
            {
                if (ftdiDeviceList[i].ID == YELLOW_JACKET_ID)
                {
                    FTD2XX.FT_STATUS status = FTD2XX.Open(i, ref ftHandle);

                    if (status == FTD2XX.FT_STATUS.FT_OK)
                    {
                        // RTS is dropped before the line is configured and raised only after baud,
                        // data format and flow control succeed; any failed step closes the handle
                        // and ends Connect with false.
                        if (!ClrRts() || !SetBaudRate(BAUD_RATE) || !SetDataParms() || !SetFlowControl() || !SetRts())
                        {
                            FTD2XX.Close(ftHandle);
                            return false;
                        }

                        return true;
                    }

                }
            }
            return false;
        }

        bool SetBaudRate(uint dwBaudRate)
        {
            FTD2XX.FT_STATUS ft_status = FTD2XX.SetBaudRate(ftHandle, dwBaudRate);
            if (ft_status != FTD2XX.FT_STATUS.FT_OK)
                return false;
            else
                return true;
        }

        bool SetDataParms()
        {
            // 8 data bits, 1 stop bit, no parity.
            FTD2XX.FT_STATUS ft_status = FTD2XX.SetDataCharacteristics(ftHandle, 8, (byte)FTD2XX.FT_STOP_BITS.FT_STOP_BITS_1, (byte)FTD2XX.FT_PARITY.FT_PARITY_NONE);
            if (ft_status != FTD2XX.FT_STATUS.FT_OK)
                return false;
            else
                return true;
        }

        bool SetFlowControl()
        {
            // The two zero arguments are the XON and XOFF characters, which have no effect with
            // FT_FLOW_NONE.
            FTD2XX.FT_STATUS ft_status = FTD2XX.SetFlowControl(ftHandle, (short)FTD2XX.FT_FLOW_CONTROL.FT_FLOW_NONE, 0, 0);
            if (ft_status != FTD2XX.FT_STATUS.FT_OK)
                return false;
            else
                return true;
        }

        bool SetRts()
        {
            FTD2XX.FT_STATUS ft_status = FTD2XX.SetRts(ftHandle);
            if (ft_status != FTD2XX.FT_STATUS.FT_OK)
                return false;
            else
                return true;
        }

        bool ClrRts()
        {
            FTD2XX.FT_STATUS ft_status = FTD2XX.ClrRts(ftHandle);
            if (ft_status != FTD2XX.FT_STATUS.FT_OK)
                return false;
            else
                return true;
        }

        public void Close()
        {
            // RTS is dropped before the handle closes, the reverse of the order in Connect.
            ClrRts();
            FTD2XX.Close(ftHandle);
        }

        /// <summary>
        /// Returns the device descriptions in the order the driver lists them.
        /// </summary>
        string[] GetList()
        {
            string[] ftDeviceString;
            FTD2XX.DeviceListInfoNode[] ftdiDeviceList;
            uint ftdevices = 0;

            FTD2XX.GetDeviceInfoList(out ftdiDeviceList, ref ftdevices);
            ftDeviceString = new string[ftdiDeviceList.Length];
            for (Int32 i = 0; i < ftdiDeviceList.Length; i++)
            {
                ftDeviceString[i] = ftdiDeviceList[i].Description;
            }

            return ftDeviceString;
        }

        public int Read(out byte[] buffer, int pos, uint maxlen)
        {
            FTD2XX.FT_STATUS ft_status;
            UInt32 RxBytes = 0;
            UInt32 TxBytes = 0;
            UInt32 BytesRead = 0;
            UInt32 EventDWord = 0;

            // A new buffer of maxlen bytes is made on each call, and only the first returned-count
            // bytes hold data.
            buffer = new byte[maxlen];
            // Reads at most the smaller of the queued count and maxlen; with 300 bytes queued and
            // maxlen 256, 256 are read and 44 stay queued for the next call.
            FTD2XX.GetStatus(ftHandle, ref RxBytes, ref TxBytes, ref EventDWord);
            if (RxBytes > 0)
            {
                ft_status = FTD2XX.Read(ftHandle, buffer, Math.Min(RxBytes, maxlen), out BytesRead);
                if (ft_status == FTD2XX.FT_STATUS.FT_OK)
                {
                    return (Int32)BytesRead;
                }
                else
                    return -1;
            }
            else
                return -1;

        }

        public int Write(byte[] buffer, int pos, uint length)
        {
            FTD2XX.FT_STATUS ft_status;
            uint w = 0;

            // Returns the driver's count of bytes written, or 0xFFFF when the driver reports an
            // error.
            ft_status = FTD2XX.Write(ftHandle, buffer, length, out w);
            if (ft_status == FTD2XX.FT_STATUS.FT_OK)
                return (Int32)w;
            else
                return 0xFFFF;

        }

    }

}
