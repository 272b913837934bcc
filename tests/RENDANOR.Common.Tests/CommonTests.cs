/*
 * Tests four shared helpers: AES encryption keyed by a passphrase, expansion of braced
 * placeholders from a dictionary, natural string ordering in both directions, and setting or
 * clearing single bits of a 64-bit value passed by reference. No test shares state with another.
 */
using System.Linq;
using Xunit;

namespace RENDANOR.Common.Tests
{
    public class CommonTests
    {
        [Fact]
        public void AesRoundTripGivesThePlainTextBackAndDependsOnTheKey()
        {
            var crypto = new CryptoHelper("passphrase one");
            string cipher = crypto.EncryptAes("machine 1234");

            Assert.NotEqual("machine 1234", cipher);
            Assert.Equal("machine 1234", crypto.DecryptAes(cipher));
            // The same input under another passphrase must give different cipher text.
            Assert.NotEqual(cipher, new CryptoHelper("passphrase two").EncryptAes("machine 1234"));
        }

        [Fact]
        public void ExpandVariablesReplacesEveryKeyAndRejectsLeftovers()
        {
            Assert.Equal("limits_for_A1.xml", Utils.ExpandVariables("limits_for_{DUTTYPE}.xml", Utils.CreateDictionary("DUTTYPE", "A1")));
            // OID has no entry, so a placeholder is left over and expansion must throw.
            Assert.Throws<System.Exception>(() => Utils.ExpandVariables("{PID}_{OID}", Utils.CreateDictionary("PID", "P1")));
        }

        [Fact]
        public void NaturalSortOrdersNumbersByValue()
        {
            var names = new[] { "DUT10", "DUT2", "DUT", "DUT1" };
            // Digit runs compare by value, so DUT2 comes before DUT10, and the bare prefix sorts
            // first.
            Assert.Equal(new[] { "DUT", "DUT1", "DUT2", "DUT10" }, names.OrderBy(x => x, new NaturalSortComparer()).ToArray());
            Assert.Equal(new[] { "DUT10", "DUT2", "DUT1", "DUT" }, names.OrderBy(x => x, new NaturalSortComparer(false)).ToArray());
        }

        [Fact]
        public void BitClearOrSetChangesTheCallersValueAtHighPositions()
        {
            ulong value = 1;
            // Position 40 lies beyond 32 bits, so this checks the full 64-bit width.
            Utils.BitClearOrSet(ref value, 40, true);
            Assert.True(Utils.BitTest(value, (ushort)40));
            Utils.BitClearOrSet(ref value, 0, false);
            // Clearing bit 0 of 1 | 1<<40 leaves only 1UL << 40.
            Assert.Equal(1UL << 40, value);
        }
    }
}
