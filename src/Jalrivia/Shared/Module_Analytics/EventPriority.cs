namespace Jalrivia.Shared.Module_Analytics
{
    /// <summary>
    /// How much an event matters when the queue is full: an event of lower priority is dropped
    /// first. Priority9 is the top.
    /// </summary>
    public enum EventPriority
    {
        Low = 1,
        Normal = 2,
        Medium = 3,
        High = 4,
        Priority5 = 5,
        NegCriticalB = 6,
        NegCriticalA = 7,
        NearCritical = 8,
        Critical = 9,
        Priority9 = 9
    }
}
