using belreren.Scheduling;
using Xunit;

namespace belreren.Tests;

public class SchedulerServiceTests
{
    [Fact]
    public void StartThenEndComeDueInTimeOrder()
    {
        // The schedules are static: they are cleared at the start and at the end so that no other
        // test sees them.
        SchedulerService.ClearSchedules();
        DateTime now = DateTime.Now;

        SchedulerService.ScheduleRecording(now.AddSeconds(-1), now.AddHours(1));

        Assert.Equal(ScheduledAction.StartRecording, SchedulerService.GetNextEntry().Action);
        // A start that has already passed is due at once. CheckSchedules consumes it, so the
        // second check returns None.
        Assert.Equal(ScheduledAction.StartRecording, SchedulerService.CheckSchedules());
        Assert.Equal(ScheduledAction.None, SchedulerService.CheckSchedules());
        Assert.True(SchedulerService.HasScheduledTasks());
        Assert.Equal((ScheduledAction.StopRecording, now.AddHours(1)), (SchedulerService.GetNextEntry().Action, SchedulerService.GetNextEntry().Time));

        // The earliest entry comes due first, whatever the order it was added in; a passed end is due as well.
        SchedulerService.ClearSchedules();
        SchedulerService.ScheduleRecording(now.AddHours(2), null);
        // This end lies before its own start and has already passed, so it comes due ahead of the
        // 2-hour entry that was added first.
        SchedulerService.ScheduleRecording(now.AddHours(1), now.AddSeconds(-5));
        Assert.Equal(ScheduledAction.StopRecording, SchedulerService.CheckSchedules());
        // Once the stop is consumed, the earliest remaining entry is the 1-hour start.
        Assert.Equal(now.AddHours(1), SchedulerService.GetNextEntry().Time);
        SchedulerService.ClearSchedules();
    }
}
