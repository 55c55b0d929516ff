namespace CytaVan
{
    /// <summary>
    /// One storage slot of a secure variable: the masked bytes, a garbage copy, and whether it is
    /// the live slot.
    /// </summary>
    public struct DATA_STRG
    {
        public bool bActive;
        public byte[] acStorage;
        public byte[] acGarbage;
    }
}
