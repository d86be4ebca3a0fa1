/*
 * Extends the base device parameter set with one more entry, FlagLevelZero, under the tag
 * ETypeGosPassword.LEVEL_ZERO. Each check, parse, size and write override runs the base logic
 * first and handles LEVEL_ZERO only when the base did not take the tag. Two static factories build
 * parameter sets that write the level-zero flag, one with the current password and one that also
 * sets a new password.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PrineraConsts;

namespace JalroLio.DevicesParam
{
    public class DeviceAngleBaseParam : DeviceBaseParam
    {
        public byte FlagLevelZero;
        /// <summary>
        /// Walks tagged entries from startOffset over len bytes, checking them against a copy of
        /// _bytesNeedUpdate. The result is true only when that copy ends empty. An unrecognised tag
        /// adds len to offset, which pushes it past the block and ends the loop.
        /// </summary>
        public override bool CheckPacket(IList<byte> buff, int startOffset, int len)
        {
            var maybeNoWrites = Enumerable.ToList<byte>(_bytesNeedUpdate);
            int offset = startOffset;
            while ((offset - startOffset) < len)
            {
                if (!CheckPacketBase(buff, ref offset, maybeNoWrites))
                {
                    offset += len;
                }
            }
            return maybeNoWrites.Count == 0;
        }

        /// <summary>
        /// Returns false when the other object is not a DeviceAngleBaseParam, even if the base
        /// fields match.
        /// </summary>
        public override bool EqualsParam(DeviceBaseParam deviceBaseParam)
        {
            var needParam = deviceBaseParam as DeviceAngleBaseParam;
            return needParam != null && base.EqualsParam(needParam) &&
                   FlagLevelZero == needParam.FlagLevelZero;
        }

        public override DeviceBaseParam CloneParam()
        {
            DeviceAngleBaseParam sParam = new DeviceAngleBaseParam();
            sParam.CopyFrom(this);
            return sParam;
        }

        /// <summary>
        /// Runs after the base has declined the tag at buff[offset]; returning false tells
        /// CheckPacket the tag is unknown.
        /// </summary>
        protected override bool CheckPacketBase(IList<byte> buff, ref int offset,
            List<byte> bytesNeedUpdateCheck)
        {
            var retChecks = base.CheckPacketBase(buff, ref offset, bytesNeedUpdateCheck);
            if (retChecks)
            {
                return true;
            }

            switch (buff[offset])
            {
                case (byte)ETypeGosPassword.LEVEL_ZERO:
                    CheckParamInMainArray(bytesNeedUpdateCheck, buff, ref offset,
                        (byte)ETypeGosPassword.LEVEL_ZERO, FlagLevelZero);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Same fallthrough as the check: LEVEL_ZERO is read here only when the base did not
        /// consume the tag.
        /// </summary>
        protected override bool ParsParamBase(
            List<byte> bytesNeedUpdatePars,
            IList<byte> buff, ref int offset)
        {
            var retParams = base.ParsParamBase(bytesNeedUpdatePars, buff, ref offset);
            if (retParams)
            {
                return true;
            }

            switch (buff[offset])
            {
                case (byte)ETypeGosPassword.LEVEL_ZERO:
                    FlagLevelZero = ReadByteFromMainArray(bytesNeedUpdatePars,
                        buff, ref offset, (byte)ETypeGosPassword.LEVEL_ZERO);
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// The flag is copied only when the source is also a DeviceAngleBaseParam; otherwise it
        /// keeps its current value.
        /// </summary>
        protected override void CopyFrom(DeviceBaseParam deviceBaseParam)
        {
            base.CopyFrom(deviceBaseParam);
            DeviceAngleBaseParam cNParam = deviceBaseParam as DeviceAngleBaseParam;
            if (cNParam != null)
            {
                FlagLevelZero = cNParam.FlagLevelZero;
            }
        }

        /// <summary>
        /// Reserves two bytes for the LEVEL_ZERO entry. This must stay in step with WriteParamExt,
        /// which writes under the same condition.
        /// </summary>
        protected override void SetBlockSizeExt(ref int blockSize)
        {
            if (_bytesNeedUpdate.Contains((byte)ETypeGosPassword.LEVEL_ZERO))
            {
                blockSize += 2;
            }
        }

        protected override void WriteParamExt(byte[] wr, ref int offsetWr)
        {
            if (_bytesNeedUpdate.Contains((byte)ETypeGosPassword.LEVEL_ZERO))
            {
                AddParamForWrite(wr, ref offsetWr,
                    (byte)ETypeGosPassword.LEVEL_ZERO, FlagLevelZero);
            }
        }

        /// <summary>
        /// Builds a set that writes only the level-zero flag, set to WARNING_POWER_UP, with the
        /// given password marked for checking.
        /// </summary>
        public static DeviceBaseParam OnlyWriteLevelZero(string passToWrite)
        {
            DeviceAngleBaseParam dParam = new DeviceAngleBaseParam
            {
                _needCheckPass = true,
                _currentPass = passToWrite,
                FlagLevelZero = (byte)ELevelZero.WARNING_POWER_UP,
            };

            dParam.NeedUpdateAdd((byte)ETypeGosPassword.LEVEL_ZERO);
            return dParam;
        }

        /// <summary>
        /// Needs exactly 8 characters that also encode to 8 UTF-8 bytes, so any non-ASCII character
        /// makes it return null. A null string throws, the exception is caught, and null is
        /// returned. On success it queues both the password change and the level-zero flag, with no
        /// password check.
        /// </summary>
        public static DeviceBaseParam WritePasswordLevelZeroWithoutCheck(
            string newPassword)
        {
            try
            {
                if (newPassword.Length == 8)
                {
                    byte[] newPass = UTF8Encoding.
                        UTF8.GetBytes(newPassword);
                    if (newPass.Length == 8)
                    {
                        DeviceAngleBaseParam dParam = new DeviceAngleBaseParam();
                        dParam.NeedUpdateAdd((byte)ETypeGosPassword.CHANGE_PASSWORD_LEVEL_ZERO);
                        dParam.pass = newPass;

                        dParam.FlagLevelZero = (byte)ELevelZero.WARNING_POWER_UP;
                        dParam.NeedUpdateAdd((byte)ETypeGosPassword.LEVEL_ZERO);

                        return dParam;
                    }
                }
            }
            catch
            {
            }

            return null;
        }

    }
}
