/*
 * Checks that WMsg.MsgManager.GetMessage returns real text, neither blank nor containing "M_", for
 * each listed code, and that an unknown code comes back as the key itself.
 */
using Xunit;

namespace CreatePS.Tests
{
    public class MsgManagerTests
    {
        [Fact]
        public void GetMessage_AnswersEveryCodeTheLibraryCalls()
        {
            string[] asCodes = ("4191 5403 5404 5405 5595 5606 5608 5818 5852 5890 5895 5901 5914 5930 5937 5955 5956 5967 5991 6020 6027 " +
                "6036 6037 6038 6042 6066 6226 6234 6238 6293 6409 6420 6444 6445 6447 6449 6450 6532 6757 6937 6941 6945 6953 6955 7048 7083 7399").Split(' ');
            foreach (string sCode in asCodes)
            {
                string sMessage = WMsg.MsgManager.GetMessage("M_" + sCode);
                // The code is passed as the assertion message, so a failure names it.
                Assert.False(sMessage.Trim().Length == 0 || sMessage.Contains("M_"), sCode);
            }
            Assert.Equal("M_0000", WMsg.MsgManager.GetMessage("M_0000"));
        }
    }
}
