namespace IxnoVik.App.Models
{
    /// <summary>
    /// Chat opening hours for one day, as hours of the day (17.5 is 17:30).
    /// </summary>
    public class OpeningHours
    {
        public double Open { get; set; }
        public double Close { get; set; }
    }
}
