/*
 * Links a three-part name hash key to a block index; the one-argument constructor sets the index
 * to 0.
 */
namespace calrivio.Common
{
    public struct PkgHash
    {
        public PkgHashKey key;
        public uint blkIndex;

        public PkgHash(PkgHashKey _key)
        {
            key = _key;
            blkIndex = 0;
        }

        public PkgHash(PkgHashKey _key, uint _index)
        {
            key = _key;
            blkIndex = _index;
        }
    }
}
