namespace IxnoVik.App.Models
{
    /// <summary>
    /// The next booked appointment, as the AppointmentBanner shows it.
    /// </summary>
    public class Appointment
    {
        public string Date { get; set; }
        public string Description { get; set; }
    }
}
