/*
 * Keeps a shared in-memory list of timed start and stop recording actions. ScheduleRecording adds
 * entries. CheckSchedules removes and returns the earliest entry once its time has passed,
 * handling one entry per call, and reports None otherwise. Entries stay unsorted, and the earliest
 * one is searched for on each query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace belreren.Scheduling
{
    public enum ScheduledAction
    {
        None,
        StartRecording,
        StopRecording
    }

    public sealed class ScheduleEntry
    {
        public ScheduleEntry(ScheduledAction action, DateTime time)
        {
            Action = action;
            Time = time;
        }

        public ScheduledAction Action { get; }

        public DateTime Time { get; }

        public override string ToString()
        {
            // Every action except StopRecording, None included, prints as "Start".
            return (Action == ScheduledAction.StopRecording ? "Stop: " : "Start: ") + Time.ToString(CultureInfo.InvariantCulture);
        }
    }

    public static class SchedulerService
    {
        private static readonly List<ScheduleEntry> entries = new List<ScheduleEntry>();

        public static void ScheduleRecording(DateTime start, DateTime? end)
        {
            entries.Add(new ScheduleEntry(ScheduledAction.StartRecording, start));
            if (end.HasValue)
            {
                entries.Add(new ScheduleEntry(ScheduledAction.StopRecording, end.Value));
            }
        }

        public static bool HasScheduledTasks()
        {
            return entries.Count > 0;
        }

        public static ScheduleEntry GetNextEntry()
        {
            // MinBy gives null for an empty list and, when times are equal, the entry added first.
            return entries.MinBy(entry => entry.Time);
        }

        public static ScheduledAction CheckSchedules()
        {
            ScheduleEntry next = GetNextEntry();
            // Example: with Start 10:00 and Stop 11:00 queued, a call at 10:30 removes and returns
            // StartRecording, and later calls return None until 11:00. The comparison ignores
            // DateTime.Kind, so times are measured against local DateTime.Now.
            if (next == null || next.Time > DateTime.Now)
            {
                return ScheduledAction.None;
            }
            entries.Remove(next);
            return next.Action;
        }

        public static void RemoveAction(ScheduledAction action)
        {
            // Drops every entry with that action; for example, it can remove all pending stops
            // while the starts remain.
            entries.RemoveAll(entry => entry.Action == action);
        }

        public static void ClearSchedules()
        {
            entries.Clear();
        }
    }
}
