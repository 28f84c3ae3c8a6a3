/*
 * Fixed-layout record filled by marshalling raw bytes. A struct has sequential layout by default,
 * so fields map to bytes in the order they are declared, and each ByValArray SizeConst fixes how
 * many bytes its inline array takes.
 */
using System.Runtime.InteropServices;

namespace MHXboxLib
{
    struct XBECertificate
    {
        public uint m_size;
        public uint m_timedate;
        public uint m_titleid;
        /// <summary>
        /// Title name is a fixed array of 40 UTF-16 characters, 80 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
        public byte[] m_title_name;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        byte[] m_alt_title_id;
        /// <summary>
        /// Private fields still take up space in the marshalled layout. The three leading uints
        /// take 12 bytes, the title 80, this id 16, five uints 20, then arrays of 16, 16 and 256
        /// bytes, which gives 416 bytes in all.
        /// </summary>
        uint m_allowed_media;
        uint m_game_region;
        uint m_game_ratings;
        uint m_disk_number;
        uint m_version;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        byte[] m_lan_key;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        byte[] m_sig_key;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        byte[] m_title_alt_sig_key;                
    }
}
