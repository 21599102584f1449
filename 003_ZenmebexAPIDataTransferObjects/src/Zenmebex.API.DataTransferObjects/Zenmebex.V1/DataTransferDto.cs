/*
 * One chunk of a transfer: its number, its bytes and a hash string for that chunk.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;

namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1
{
    public class DataTransferDto
    {
        public int Chunk { get; set; }
        public byte[] Data { get; set; }
        public string ChunkHash { get; set; }
    }
}
