/*
 * Decodes framed records one byte at a time and builds framed records for sending. A frame is DLE
 * STX, an ID byte, data in which a DLE is sent as DLE followed by DLE_DLE, then DLE ETX. Process
 * advances a state machine and fills RecordID, RecordData and RecordLength. RecordComplete turns
 * true only for a frame whose checksum is zero. Format does the reverse, wrapping and escaping a
 * payload into RecordOut.
 */
using System;

namespace BumbleBee_Toughbook
{
    static class Parser
    {
        private const int START = 1;
        private const int TRIGGER1 = 2;
        private const int TRIGGER2 = 3;
        private const int ID_EXCEPTION = 4;
        private const int ID = 5;
        private const int ENDTRIGGER1 = 6;
        private const int COMPLETE = 7;
        /// <summary>
        /// Maximum number of data bytes in one record; reaching it drops the frame and restarts the
        /// search.
        /// </summary>
        private const int MAXRECLEN = 8192;

        private static Int32 RecordState = START;
        public static uint RecordLength = 0;
        public static byte RecordID = 0;
        public static byte[] RecordData = new byte[MAXRECLEN];

        public static uint RecordOutLength = 0;
        public static byte[] RecordOut = new byte[MAXRECLEN];

        /// <summary>
        /// Zeroes the whole data buffer as well as the length; Process calls this each time the
        /// state falls back to START.
        /// </summary>
        public static void Reset()
        {
            RecordState = START;
            RecordLength = 0;
            for (short i = 0; i < MAXRECLEN; i++)
                RecordData[i] = 0x00;
        }


        /// <summary>
        /// Always returns 0, so callers check RecordComplete after each byte.
        /// </summary>
        public static Int32 Process(byte data)
        {

            switch (RecordState)
            {

                case (START):

                    // Bytes before a DLE are skipped, so noise between frames is ignored.
                    if (data == BumbleBee.DLE)
                    {
                        RecordState = TRIGGER1;
                    }

                    break;

                case (TRIGGER1):

                    if (data == BumbleBee.STX)
                        RecordState = TRIGGER2;
                    else
                        RecordState = START;

                    break;

                case (TRIGGER2):

                    RecordID = data;
                    // An ID equal to DLE must be followed by DLE_DLE; RecordID keeps the DLE
                    // value.
                    if (RecordID == BumbleBee.DLE)
                        RecordState = ID_EXCEPTION;
                    else
                        RecordState = ID;

                    break;

                case (ID_EXCEPTION):

                    if (data == BumbleBee.DLE_DLE)
                        RecordState = ID;
                    else
                        RecordState = START;

                    break;

                case (ID):

                    // A DLE inside the data is either an escape or the start of the end marker,
                    // decided by the next byte.
                    if (data == BumbleBee.DLE)
                        RecordState = ENDTRIGGER1;
                    else
                    {
                        RecordData[RecordLength++] = data;
                        if (RecordLength == MAXRECLEN)
                            RecordState = START;
                    }
                    break;

                case (ENDTRIGGER1):

                    // DLE ETX closes the frame, but a non-zero checksum discards it.
                    if (data == BumbleBee.ETX)
                    {
                        RecordState = COMPLETE;
                        if (Checksum() != 0x00)
                            RecordState = START;
                    }
                    else if (data == BumbleBee.DLE_DLE)
                    {
                        // DLE followed by DLE_DLE is stored as a single DLE data byte.
                        RecordState = ID;
                        RecordData[RecordLength++] = BumbleBee.DLE;
                        if (RecordLength == MAXRECLEN)
                            RecordState = START;
                    }
                    else
                        RecordState = START;

                    break;

                case (COMPLETE):

                    // Once complete, further bytes are ignored until Reset is called, so the
                    // record stays readable.
                    break;
            }

            if (RecordState == START)
                Reset();

            return 0;


        }

        /// <summary>
        /// XORs the ID with every data byte and returns 0 only when the result is 0; for ID 0x05
        /// with data 0x01, 0x04 the result is 0x05 ^ 0x01 ^ 0x04 = 0, so the frame is accepted.
        /// </summary>
        private static Int16 Checksum()
        {

            int cs_count;
            byte cs = RecordID;


            for (cs_count = 0; cs_count < RecordLength; cs_count++)
                cs ^= RecordData[cs_count];

            if (cs > 0)
                return -1;
            else
                return 0;
        }

        public static bool RecordComplete()
        {


            if (RecordState == COMPLETE)
                return true;
            else
                return false;

        }
        /// <summary>
        /// Adds no checksum, so inrec must already carry one; its first byte is read by Process as
        /// the ID, and a DLE there gets the same escape that the ID_EXCEPTION state expects.
        /// </summary>
        public static void Format(byte[] inrec, uint inlen)
        {

            uint l1 = 0;
            uint l2;


            RecordOut[l1++] = BumbleBee.DLE;
            RecordOut[l1++] = BumbleBee.STX;

            for (l2 = 0; l2 < inlen; l2++)
            {
                // Example: input 0x41, DLE becomes DLE STX 0x41 DLE DLE_DLE DLE ETX, giving length
                // 7, which is 4 + inlen + the number of DLE bytes.
                if (inrec[l2] == BumbleBee.DLE)
                {
                    RecordOut[l1++] = BumbleBee.DLE;
                    RecordOut[l1++] = BumbleBee.DLE_DLE;
                }
                else
                {
                    RecordOut[l1++] = inrec[l2];
                }
            }

            RecordOut[l1++] = BumbleBee.DLE;
            RecordOut[l1++] = BumbleBee.ETX;

            RecordOutLength = l1;
        }

    }

}
