/*
 * Contract for looking up chat opening hours for one weekday.
 */
using IxnoVik.App.Models;
using System;

namespace IxnoVik.App.Helpers
{
    public interface IChatServices
    {
        OpeningHours GetOpeningHoursByDay(DayOfWeek day);
    }
}
