using System.Linq;
using Microsoft.Dss.ServiceModel.DsspServiceBase;
using Microsoft.Robotics.Simulation.Engine;
using Xunit;

namespace CS.Rescue.Tests
{
    public class StartTests
    {
        /// <summary>
        /// The host starts the service: the scene is built, the form's key check refuses the key
        /// that the service hands in, and its shutdown reaches the node.
        /// </summary>
        [Fact]
        public void StartBuildsSceneAndKeyCheckShutsTheNodeDown()
        {
            TestData.Fresh();
            ControlPanelPort.Reset();
            int before = SimulationEngine.GlobalInstancePort.Entities.Count;

            Assert.NotNull(DssHost.Program.StartService(typeof(RCJ_ControlForm).Assembly));

            Assert.True(ControlPanelPort.WaitForShutdown(30000));
            var names = SimulationEngine.GlobalInstancePort.Entities.Skip(before).Select(e => e.State.Name).ToList();
            Assert.Contains("Sky", names);
            Assert.Contains("Sun", names);
            Assert.Contains("Sun1", names);
            Assert.Contains("simple ground", names);
            Assert.NotNull(SimulationEngine.GlobalInstancePort.MainCamera);
            Assert.DoesNotContain("Forest", names);
            // The refused form closes through its own quit question.
            Assert.True(Dialogs.AnswerOtherThread("Yes", 10000));
        }
    }
}
