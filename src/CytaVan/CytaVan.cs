/*
 * Keeps a primitive value obscured in memory. Each write XORs the value's bytes with a random key
 * for this instance and stores them in a randomly chosen one of 20 slots. The slot it replaces is
 * then overwritten with random filler. CSecureVar<T> turns T into bytes for Set and back for Get,
 * and CSecureVarBase owns the slots, keys and slot rotation. WellRng supplies random numbers from
 * one static state shared by all instances, and NotifyEvent decides whether reads are checked
 * against a second XOR copy. Initialize must run before Get or Set, as both constructors do.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using UnityEngine;

namespace CytaVan
{
    public class CSecureVar<T> : CSecureVarBase where T : IConvertible
    {
        public CSecureVar()
            : base()
        {
            Initialize(typeof(T));
        }

        public CSecureVar(T value)
            : base()
        {
            Initialize(typeof(T));
            Set(value);
        }

        /// <summary>
        /// Each Convert helper reads from the start of the decoded buffer and converts to T. A T
        /// narrower than the read type relies on the unused upper bytes being zero.
        /// </summary>
        public T ConvertBool(byte[] acBuff)
        {
            return (T)Convert.ChangeType(BitConverter.ToBoolean(acBuff, 0), typeof(T));
        }

        public T ConvertDouble(byte[] acBuff)
        {
            return (T)Convert.ChangeType(BitConverter.ToDouble(acBuff, 0), typeof(T));
        }

        public T ConvertFloat(byte[] acBuff)
        {
            return (T)Convert.ChangeType(BitConverter.ToSingle(acBuff, 0), typeof(T));
        }

        public T ConvertInt16(byte[] acBuff)
        {
            return (T)Convert.ChangeType(BitConverter.ToInt16(acBuff, 0), typeof(T));
        }

        public T ConvertInt32(byte[] acBuff)
        {
            return (T)Convert.ChangeType(BitConverter.ToInt32(acBuff, 0), typeof(T));
        }

        public T ConvertInt64(byte[] acBuff)
        {
            return (T)Convert.ChangeType(BitConverter.ToInt64(acBuff, 0), typeof(T));
        }

        public T Get()
        {
            // GetValue fills only the first m_nTypeSize bytes of this fresh zeroed buffer, so the
            // rest stay zero.
            byte[] acBuff = new byte[8];

            GetValue(acBuff, acBuff.Length);

            switch (m_nTypeSize)
            {
                // For a one-byte type such as byte, ConvertInt16 reads byte 0 with a zero byte 1,
                // so a stored 200 decodes as 200.
                case 1:
                    if (typeof(T).Equals(typeof(System.Boolean)))
                        return ConvertBool(acBuff);
                    else if (typeof(T).Equals(typeof(System.SByte)))
                        return (T)Convert.ChangeType(unchecked((sbyte)acBuff[0]), typeof(T));
                    else
                        return ConvertInt16(acBuff);

                case 2:
                    if (typeof(T).Equals(typeof(System.UInt16)) || typeof(T).Equals(typeof(System.Char)))
                        return (T)Convert.ChangeType(BitConverter.ToUInt16(acBuff, 0), typeof(T));
                    return ConvertInt16(acBuff);
                case 4:
                    if (typeof(T).Equals(typeof(System.Single)))
                        return ConvertFloat(acBuff);
                    else if (typeof(T).Equals(typeof(System.UInt32)))
                        return (T)Convert.ChangeType(BitConverter.ToUInt32(acBuff, 0), typeof(T));
                    else
                        return ConvertInt32(acBuff);
                case 8:
                    if (typeof(T).Equals(typeof(System.Double)))
                        return ConvertDouble(acBuff);
                    else if (typeof(T).Equals(typeof(System.UInt64)))
                        return (T)Convert.ChangeType(BitConverter.ToUInt64(acBuff, 0), typeof(T));
                    else
                        return ConvertInt64(acBuff);
                default:
                    return ConvertInt64(acBuff);
            }
        }

        /// <summary>
        /// Types wider than 8 bytes are refused with false. Anything other than float, double or
        /// ulong goes through an 8-byte integer, and SetValue keeps only the first m_nTypeSize
        /// bytes. On a little-endian machine an int 300 becomes 2C 01 00 00 00 00 00 00, and only
        /// 2C 01 00 00 is stored.
        /// </summary>
        public bool Set(T value)
        {
            if (m_nTypeSize > 8)
                return false;

            byte[] acBuff;

            if (typeof(T).Equals(typeof(System.Single)))
                acBuff = BitConverter.GetBytes(Convert.ToSingle(value));
            else if (typeof(T).Equals(typeof(System.Double)))
                acBuff = BitConverter.GetBytes(Convert.ToDouble(value));
            else if (typeof(T).Equals(typeof(System.UInt64)))
                acBuff = BitConverter.GetBytes(Convert.ToUInt64(value));
            else
                acBuff = BitConverter.GetBytes(Convert.ToInt64(value));

            return SetValue(acBuff, acBuff.Length);
        }

    }

    public class CSecureVarBase
    {
        protected byte[] m_abyDataXorKey;
        /// <summary>
        /// Holds the active slot's bytes XORed with m_byVerifXorKey; it is rewritten on every
        /// SetValue and compared by VerifyValue.
        /// </summary>
        protected byte[] m_acVerifyStorage;
        protected byte m_byVerifXorKey;
        protected int m_nActiveIndex;
        public int m_nDataType;
        protected int m_nOldIndex;
        protected int m_nTypeSize;
        protected DATA_STRG[] m_pstStrg;
        protected WellRng m_WellRng;

        public CSecureVarBase()
		{
		}

		protected bool AllocMem()
		{
			// Twenty slots, each holding the obscured value bytes and a filler pattern of the same
			// size that overwrites the slot when it is retired.
			m_pstStrg = new DATA_STRG[20];
            for (int i = 0; i < m_pstStrg.Length; i++)
            {
                m_pstStrg[i].acStorage = new byte[8];
                m_pstStrg[i].acGarbage = new byte[8];
            }
			m_acVerifyStorage = new byte[8];

			return true;
		}

		protected int GetCurrentStrgIndex()
		{
			// It is determined all storage have the same value
			if (m_pstStrg[m_nActiveIndex].bActive)
				return m_nActiveIndex;

			// Retreive storage index which have the same value
            for (int nIndex = 0; nIndex < 20; ++nIndex)
			{
				if (m_pstStrg[nIndex].bActive)
					return nIndex;
			}

			return 0;
		}

		protected int GetRandom(int nMin, int nMax)
		{
			// Maps the shared generator's output into the inclusive range by modulo. For
			// GetRandom(0, 19) the divisor is 20, so a raw 47 gives 7.
			return (int)(WellRng.WELLRNG512() % (nMax - nMin + 1)) + nMin;
		}

		/// <summary>
		/// Picks a new slot different from both the current and the previous one, trying at most 10
		/// random picks. If all 10 collide, the last pick is used even if it equals the current
		/// slot.
		/// </summary>
		protected void GetStrgIndexToSave(out int nIndex, out int nOldIndex)
		{
			nIndex = 0;
			nOldIndex = 0;
			int nCrntIndex = GetCurrentStrgIndex();

		    int duplicationCheckCount = 0;
		    while((++duplicationCheckCount) <= 10)
		    {
                nIndex = GetRandom(0, 19);

                if (nIndex != nCrntIndex && nIndex != m_nOldIndex)
                    break;
		    }

            // Run as a FIFO list to use the least recently used index
            m_nOldIndex = nCrntIndex;
            nOldIndex = nCrntIndex;
		}

        protected int GetTickTime()
        {
            return Environment.TickCount;
        }

		protected void GetValue(byte[] pBuff, int nBuffSize)
		{
			// Get passes 8, so in practice only a zero length returns early, leaving the buffer
			// untouched.
			if (nBuffSize == 0 || (nBuffSize > 8 && m_nTypeSize > nBuffSize))
			{
				return;
			}

			int nIndex = GetCurrentStrgIndex();

			// Verification runs only after NotifyEvent.SetCallback has been called. The decoded
			// value is returned even when the check fails.
			if (NotifyEvent.bEnable)
			{
				// Check data integrity
				if (!VerifyValue (nIndex))
					NotifyEvent.NotifyFalsification();
			}

			for (int i = 0; i < m_nTypeSize; i++)
			{
				// Undoes the XOR from SetValue, since x ^ k ^ k = x: a stored 0x6B with key 0x47
				// decodes to 0x2C.
				pBuff[i] = (byte)(m_pstStrg[nIndex].acStorage[i] ^ m_abyDataXorKey[i]);
			}
		}

		protected void Initialize(Type t)
		{
            // Only moves the shared generator's position to one of its 16 words; the state array
            // itself is not reseeded.
            WellRng.WELLINIT();
           

            // Marshal.SizeOf reports unmanaged sizes, which for bool and char differ from the
            // managed ones, so those two are fixed here at 1 and 2 bytes.
            if (t.Equals(typeof(System.Boolean)) == true)
                m_nTypeSize = 1;
            else if (t.Equals(typeof(System.Char)) == true)
                m_nTypeSize = 2;
            else
                m_nTypeSize = Marshal.SizeOf(t);

			m_nActiveIndex = 0;
			m_nOldIndex = 0;

			m_abyDataXorKey = new byte[8];
			for (int i = 0; i < 8; ++i)
				m_abyDataXorKey[i] = (byte)GetRandom (0, 255);
		
			m_byVerifXorKey = (byte)GetRandom (0, 255);

			// Slots must exist before SetMemInit fills them and stores an initial zero, so a fresh
			// variable reads back as 0.
			AllocMem ();
			SetMemInit (m_nTypeSize);
		}

		protected void SetIntegrityCheckValue(int nActiveIndex)
		{
			for (int i = 0; i < m_nTypeSize; ++i)
			{
				m_acVerifyStorage[i] = (byte)(m_pstStrg[nActiveIndex].acStorage[i] ^ m_byVerifXorKey);
			}
		}

		protected void SetMemInit(int nTypeSize)
		{
            if (m_pstStrg != null && nTypeSize <= 8)
            {
                for (int i = 0; i < m_pstStrg.Length; i++)
                {
                    for (int j = 0; j < nTypeSize; j++)
                    {
                        byte byRandom = (byte)GetRandom(0, 255);

                        m_pstStrg[i].acStorage[j] = byRandom;
                        m_pstStrg[i].acGarbage[j] = byRandom;
                    }

                }

                // Slot 0 is marked active first so the following SetValue finds a current slot to
                // move away from.
                m_pstStrg[0].bActive = true;

                byte[] acZero = new byte[8];
                SetValue(acZero, acZero.Length);
            }
		}

		protected bool SetValue(byte[] pBuff, int nBuffSize)
		{
			if (nBuffSize == 0 || (nBuffSize > 8 && m_nTypeSize > nBuffSize))
			{
				return false;
			}

			int nIndex = 0;
			int nOldIndex = 0;

			GetStrgIndexToSave(out nIndex, out nOldIndex);

			for (int i = 0; i < m_nTypeSize; i++)
				m_pstStrg[nIndex].acStorage[i] = (byte)(pBuff[i] ^ m_abyDataXorKey[i]);

			m_nActiveIndex = nIndex;
			m_pstStrg[m_nActiveIndex].bActive = true;

			// When slot selection fell back to the current slot, that slot is overwritten in place
			// and stays active.
			if(nIndex != nOldIndex)
			{
                // 가비지 값으로 갱신(XOR연산 방지 and 최근 값 유추 방지)
                Buffer.BlockCopy(m_pstStrg[nOldIndex].acGarbage, 0, m_pstStrg[nOldIndex].acStorage, 0, m_nTypeSize);
				m_pstStrg[nOldIndex].bActive = false;
			}

			// Check data integrity
			SetIntegrityCheckValue(nIndex);

			return true;
		}

		protected bool VerifyValue(int nActiveIndex)
		{
			for (int i = 0; i < m_nTypeSize; i++)
			{
				byte byVerifyVal = (byte)(m_pstStrg[nActiveIndex].acStorage[i] ^ m_byVerifXorKey);

				if (byVerifyVal != m_acVerifyStorage[i])
					return false;
			}

			return true;
		}
    }

    /// <summary>
    /// SetCallback turns on integrity checking for every CSecureVar at once. A check value is
    /// stored on every write, even before that.
    /// </summary>
    internal static class NotifyEvent
    {
        public delegate void CallbackFalsificationNotify();
        public static event CallbackFalsificationNotify CallbackFalsificationNotifyHandler;
        public static bool bEnable = false;

        public static void NotifyFalsification()
        {
            if (CallbackFalsificationNotifyHandler != null)
                CallbackFalsificationNotifyHandler();
        }

        public static void SetCallback(CallbackFalsificationNotify callback)
        {
            // Once set, checking stays on, and a later call replaces the handler rather than
            // adding to it.
            bEnable = true;
            CallbackFalsificationNotifyHandler = callback;
        }
    }

    /// <summary>
    /// Random-number generator whose 16-word state and position are static, so every caller
    /// advances the same sequence.
    /// </summary>
    public class WellRng
    {
        const int WELLRNG512_TB_NUM = 16;

        public static void WELLINIT()
        {
            System.Random random = new System.Random();

            _index = (uint)random.Next(0, WELLRNG512_TB_NUM);
        }

        /// <summary>
        /// Each call mixes three state words with shifts and XORs and writes two words back. It
        /// then steps the position down by one modulo 16, for example from 0 to 15, and returns the
        /// newly written word.
        /// </summary>
        public static uint WELLRNG512()
        {
            uint a, b, c, d, x;

            a = _state[_index];
            c = _state[(_index + 13) & 15];
            b = a ^ c ^ (a << 16) ^ (c << 15);
            c = _state[(_index + 9) & 15];
            c ^= (c >> 11);
            a = _state[_index] = b ^ c;
            d = a ^ ((a << 5) & 0xda442d20);
            _index = (_index + 15) & 15;
            a = _state[_index];
            _state[_index] = a ^ b ^ d ^ (a << 2) ^ (b << 18) ^ (c << 28);

            return _state[_index];
        }

        private static uint[] _state = new uint[16]{
            414664567,2282248934,4279200368,1711684554,2405801727,4167216745,1634467795,376229701,
            3608007406,1308918612,956543938,2808555105,1231636301,1047427035,2932959818,3654703836
        };

        private static uint _index = 0;
    }

}
