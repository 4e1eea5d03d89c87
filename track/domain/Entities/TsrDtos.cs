using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace track.domain.Entities
{
    /// <summary>A daily plan: its hours and the settings the TSR import writes.</summary>
    [Table("schedules")]
    public class ScheduleDto
    {
        [Key]
        public Guid IdSchedules { get; set; }
        public string Name { get; set; }
        public DateTime MinWorkHours { get; set; }
        public DateTime EntryHour { get; set; }
        public DateTime ExitHour { get; set; }
        public DateTime StartEntryHour { get; set; }
        public DateTime StopEntryHour { get; set; }
        public DateTime StartExitHour { get; set; }
        public DateTime StopExitHour { get; set; }
        public bool Isento { get; set; }
        public string Color { get; set; }
        public int MinEmpQuant { get; set; }
        public int MaxEmpQuant { get; set; }
        public string Abbreviation { get; set; }
        public string TextColor { get; set; }
        public bool IgnoreBreakHours { get; set; }
        public bool WeekSchedule { get; set; }
        public DateTime MinWeekWorkHours { get; set; }
        public DateTime HourToChangeDay { get; set; }
        public bool StartPreviousDay { get; set; }
        public string Code { get; set; }
        public DateTime IsentoBreakTime { get; set; }
        public bool Fixed1 { get; set; }
        public DateTime FixedStart1 { get; set; }
        public DateTime FixedStop1 { get; set; }
        public bool Fixed2 { get; set; }
        public DateTime FixedStart2 { get; set; }
        public DateTime FixedStop2 { get; set; }
        public DateTime NotDiscountBreakIfWorkLessThan { get; set; }
        public bool AvailableToAllDepartments { get; set; }
        public bool Enabled { get; set; }
        public bool WeeklyComplementaryBreak { get; set; }
        public bool WeeklyRequiredBreak { get; set; }
        public DateTime ToleranceWeekIsento { get; set; }
        public bool MonthIsento { get; set; }
        public DateTime MinMonthWorkHours { get; set; }
        public DateTime ToleranceMonthIsento { get; set; }
        public bool CountAsNightHours { get; set; }
    }

    [Table("breaks")]
    public class BreakDto
    {
        [Key]
        public Guid IdBreaks { get; set; }
        public Guid IdSchedules { get; set; }
        public Guid BreakType { get; set; }
        public DateTime Duration { get; set; }
        public DateTime EntryHour { get; set; }
        public DateTime ExitHour { get; set; }
        public DateTime StartExitHour { get; set; }
        public DateTime StopExitHour { get; set; }
        public DateTime StartEntryHour { get; set; }
        public DateTime StopEntryHour { get; set; }
        public bool CountToRemoveLunchHour { get; set; }
        public bool ProccessTimeAndMovs { get; set; }
    }

    [Table("scheduleBreaks")]
    public class ScheduleBreakDto
    {
        [Key]
        public Guid IdScheduleBreaks { get; set; }
        public Guid IdSchedules { get; set; }
        public Guid IdBreaks { get; set; }
    }

    [Table("profiles")]
    public class ProfileDto
    {
        [Key]
        public Guid IdProfile { get; set; }
        public string Name { get; set; }
    }

    /// <summary>The profile an employee has from DataInit to DataEnd.</summary>
    [Table("employeeProfiles")]
    public class EmployeeProfileDto
    {
        [Key]
        public Guid IdEmployeeProfiles { get; set; }
        public Guid IdEmployee { get; set; }
        public Guid IdProfile { get; set; }
        public DateTime DataInit { get; set; }
        public DateTime DataEnd { get; set; }
    }

    /// <summary>Links a profile's year and month to its month schedule.</summary>
    [Table("profileMonthSchedules")]
    public class ProfileMonthScheduleDto
    {
        [Key]
        public Guid IdProfileMonthSchedules { get; set; }
        public Guid IdProfile { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
        public Guid IdMonthSchedules { get; set; }
    }

    /// <summary>The schedule of each day of a month; Guid.Empty is a day without one.</summary>
    [Table("monthSchedules")]
    public class MonthScheduleDto
    {
        [Key]
        public Guid IdMonthSchedules { get; set; }
        public Guid Day1 { get; set; }
        public Guid Day2 { get; set; }
        public Guid Day3 { get; set; }
        public Guid Day4 { get; set; }
        public Guid Day5 { get; set; }
        public Guid Day6 { get; set; }
        public Guid Day7 { get; set; }
        public Guid Day8 { get; set; }
        public Guid Day9 { get; set; }
        public Guid Day10 { get; set; }
        public Guid Day11 { get; set; }
        public Guid Day12 { get; set; }
        public Guid Day13 { get; set; }
        public Guid Day14 { get; set; }
        public Guid Day15 { get; set; }
        public Guid Day16 { get; set; }
        public Guid Day17 { get; set; }
        public Guid Day18 { get; set; }
        public Guid Day19 { get; set; }
        public Guid Day20 { get; set; }
        public Guid Day21 { get; set; }
        public Guid Day22 { get; set; }
        public Guid Day23 { get; set; }
        public Guid Day24 { get; set; }
        public Guid Day25 { get; set; }
        public Guid Day26 { get; set; }
        public Guid Day27 { get; set; }
        public Guid Day28 { get; set; }
        public Guid Day29 { get; set; }
        public Guid Day30 { get; set; }
        public Guid Day31 { get; set; }
    }
}
