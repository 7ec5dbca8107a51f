/*
 * Checks that CountryLogic.GetCountry maps Dutch spellings of Belgium, with or without the
 * diaeresis, to BE, maps empty input to NL and gives an unknown name a blank code.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace SolneTec.BusinessLayer
{
    [TestClass]
    public class CountryLogicUnitTest
    {
        [TestMethod]
        public void TestGetCountryCode()
        {
            Assert.AreEqual("NL", CountryLogic.GetCountry("").Code);
            Assert.AreEqual("BE", CountryLogic.GetCountry("Belgie").Code);
            Assert.AreEqual("BE", CountryLogic.GetCountry("België").Code);

            Assert.AreEqual("", CountryLogic.GetCountry("XXXXXX").Code);
        }
    }
}
