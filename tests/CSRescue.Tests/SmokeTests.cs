using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CS.Rescue.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void MessageBoxIsAnswered()
        {
            using (var d = new Dialogs().Answer("No"))
            {
                Assert.Equal(DialogResult.No, MessageBox.Show("Quit?", "Confirm", MessageBoxButtons.YesNo));
                Assert.Contains("Quit?", d.Messages[0]);
            }
        }
    }
}
