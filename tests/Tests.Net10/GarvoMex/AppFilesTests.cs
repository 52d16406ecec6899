using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using global::GarvoMex.UI.PowerShell;
using global::GarvoMex.UI.Validation;
using Xunit;

namespace Tests.GarvoMex
{
    // GarvoMex app files that need no WinUI, compiled in from 013_GarvoMex/src/UI.
    public class AppFilesTests
    {
        [Fact]
        public void SchedulerRunsTheTasksAfterAFailingOneAndStopWaitsForThem()
        {
            var scheduler = new SyncBackgroundTaskScheduler();
            var ran = false;
            scheduler.Schedule(() => throw new InvalidOperationException("message to the editor failed"));
            scheduler.Schedule(async () => { await Task.Delay(200); ran = true; });

            scheduler.Stop();

            Assert.True(ran);
        }

        [Fact]
        public void AnEmptyPathIsLeftToRequired()
        {
            var result = new ValidPathAttribute { ErrorMessage = "Invalid folder path syntax." }
                .GetValidationResult("", new ValidationContext(new object()));

            Assert.Equal(ValidationResult.Success, result);
        }
    }
}
