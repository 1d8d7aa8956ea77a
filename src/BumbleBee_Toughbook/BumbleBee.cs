namespace BumbleBee_Toughbook
{
    /// <summary>
    /// Framing of the unit's records: DLE STX, the record, DLE ETX; a DLE inside the record
    /// travels as DLE DLE_DLE.
    /// </summary>
    static class BumbleBee
    {
        public const byte DLE = 0x10;
        public const byte STX = 0x02;
        public const byte ETX = 0x03;
        public const byte DLE_DLE = 0x10;
    }
}
