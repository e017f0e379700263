using System;
using System.IO;
using System.Linq;
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using GALMEZO.Core.Scripts;
using Xunit;

namespace GALMEZO.Tests
{
    public class BaseExtentionLibraryTests
    {
        private void readScenario(string name)
        {
            try
            {
                throw new InvalidDataException(name);
            }
            catch
            {
                xLog.LogMethod(this);
                throw;
            }
        }

        [Fact]
        public void LogFileReceivesTheFailedMethodAndTheException()
        {
            var name = Guid.NewGuid().ToString();
            try
            {
                readScenario(name);
            }
            catch (Exception e)
            {
                xLog.LogException(e, "scenario " + name);
            }

            // the file the crash window sends
            var log = File.ReadAllText(xLog.LogFilePath + xLog.LogFileName);
            Assert.Contains($"{typeof(BaseExtentionLibraryTests).FullName}.{nameof(readScenario)}: failed", log);
            Assert.Contains($"{nameof(readScenario)}: scenario {name}", log);
            Assert.Contains($"{typeof(InvalidDataException).FullName}: {name}", log);
        }

        [Fact]
        public void RadioDatagramCarriesLittleEndianNumbers()
        {
            // as NetAdapter sends a command and reads the datagram id of the answer (12-byte serial number first)
            ushort localId = 0x1234;
            byte[] dgram = new byte[12].Concat(localId.GetBytesLittleEndian()).Concat(new byte[] { 0x05 }).ToArray();
            Assert.Equal(new byte[] { 0x34, 0x12 }, dgram.Skip(12).Take(2));
            Assert.Equal(localId, dgram.ToUInt16LittleEndian(12));

            // a flash address goes out as its three low bytes; a 32-bit control word comes back
            Assert.Equal(new byte[] { 0x56, 0x34, 0x12 }, BitConverterEx.GetBytesLittleEndian(0x00123456u).Take(3));
            byte[] word = BitConverterEx.GetBytesLittleEndian(unchecked((int)0xA1B2C3D4));
            Assert.Equal(0xA1B2C3D4u, word.ToUInt32LittleEndian(0));
        }

        [Fact]
        public void ScenarioValueParsesToItsEnumOrToNull()
        {
            // the clause operand of a scenario file
            Assert.Equal(Operand.GreaterOrEqual, "GreaterOrEqual".TryParseOrNull<Operand>());
            Assert.Null("Bigger".TryParseOrNull<Operand>());
            Assert.Equal(Operand.Equal, "Bigger".TryParseOrNull<Operand>() ?? Operand.Equal);
        }
    }
}
