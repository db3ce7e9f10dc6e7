/*
 * Serves chat opening hours for each weekday from a JSON resource embedded in the assembly. The
 * resource is read and parsed once, on the first lookup, into a static dictionary that all
 * instances share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using IxnoVik.App.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IxnoVik.App.Helpers
{
    public class ChatServices : IChatServices
    {
        //Lazily loads json file
        private static readonly Lazy<IDictionary<DayOfWeek, OpeningHours>> _openingHours = new Lazy<IDictionary<DayOfWeek, OpeningHours>>(InitOpeningHours);

        public OpeningHours GetOpeningHoursByDay(DayOfWeek day)
        {
            // Throws KeyNotFoundException for a day the JSON doesn't list.
            return _openingHours.Value[day];
        }

        private static IDictionary<DayOfWeek, OpeningHours> InitOpeningHours()
        {
            using (Stream stream = typeof(AuthService).GetTypeInfo().Assembly.GetManifestResourceStream("IxnoVik.App.Resources.OpeningHours.json"))
            {
                Dictionary<DayOfWeek, OpeningHours> parsedDictionary = new Dictionary<DayOfWeek, OpeningHours>();

                using (var reader = new StreamReader(stream))
                {
                    // Blocks on the read because the Lazy factory must return synchronously.
                    var json = reader.ReadToEndAsync().Result;
                    JObject openingHours = JObject.Parse(json);
                    foreach (var item in openingHours)
                    {
                        // Day names match case-insensitively, e.g. "monday" gives
                        // DayOfWeek.Monday. An unknown name throws, and so does a repeated day on
                        // Add.
                        var day = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), item.Key, true);
                        // Each day needs numeric "open" and "close" values, read as double.
                        parsedDictionary.Add(day, new OpeningHours { Open = item.Value["open"].Value<double>(), Close = item.Value["close"].Value<double>() });
                    }

                    return parsedDictionary;
                }
            }
        }

    }
}
