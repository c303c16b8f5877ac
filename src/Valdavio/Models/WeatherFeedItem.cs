/*
 * Classes mirroring a weather station JSON payload. A WeatherFeedItem holds a list of STATION
 * objects. Each STATION has one OBSERVATIONS object, and that object has one small class per
 * measurement, each wrapping a "value" field. Numeric values are nullable, so a JSON null stays
 * null instead of becoming 0. A missing key at any level leaves that property null, so readers
 * must check each step of the chain.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Valdavio.Models
{
    /// <summary>
    /// Only wind speed and air temperature also carry a nullable "date_time".
    /// </summary>
    public class WindSpeedValue1
    {
        [JsonProperty("value")]
        public double? Value { get; set; }

        [JsonProperty("date_time")]
        public DateTime? DateTime { get; set; }
    }

    public class AirTempValue1
    {
        [JsonProperty("value")]
        public double? Value { get; set; }

        [JsonProperty("date_time")]
        public DateTime? DateTime { get; set; }
    }

    public class WindGustValue1
    {
        [JsonProperty("value")]
        public double? Value { get; set; }
    }

    public class DewPointTemperatureValue1d
    {
        [JsonProperty("value")]
        public double? Value { get; set; }
    }

    public class WindDirectionValue1
    {
        [JsonProperty("value")]
        public double? Value { get; set; }
    }

    public class WindChillValue1d
    {
        [JsonProperty("value")]
        public double? Value { get; set; }
    }

    /// <summary>
    /// Unlike the other measurements, the cardinal direction is a string value.
    /// </summary>
    public class WindCardinalDirectionValue1d
    {
        [JsonProperty("value")]
        public string Value { get; set; }
    }

    public class RelativeHumidityValue1
    {
        [JsonProperty("value")]
        public double? Value { get; set; }
    }

    /// <summary>
    /// The property names match the JSON keys through JsonProperty, and each one holds a single
    /// measurement object rather than a number.
    /// </summary>
    public class OBSERVATIONS
    {
        [JsonProperty("wind_gust_value_1")]
        public WindGustValue1 WindGustValue1 { get; set; }

        [JsonProperty("dew_point_temperature_value_1d")]
        public DewPointTemperatureValue1d DewPointTemperatureValue1d { get; set; }

        [JsonProperty("wind_cardinal_direction_value_1d")]
        public WindCardinalDirectionValue1d WindCardinalDirectionValue1d { get; set; }

        [JsonProperty("wind_direction_value_1")]
        public WindDirectionValue1 WindDirectionValue1 { get; set; }

        [JsonProperty("wind_chill_value_1d")]
        public WindChillValue1d WindChillValue1d { get; set; }

        [JsonProperty("air_temp_value_1")]
        public AirTempValue1 AirTempValue1 { get; set; }

        [JsonProperty("wind_speed_value_1")]
        public WindSpeedValue1 WindSpeedValue1 { get; set; }

        [JsonProperty("relative_humidity_value_1")]
        public RelativeHumidityValue1 RelativeHumidityValue1 { get; set; }
    }

    public class STATION
    {
        [JsonProperty("OBSERVATIONS")]
        public OBSERVATIONS OBSERVATIONS { get; set; }
    }

    /// <summary>
    /// The root holds "STATION" as a list, which can be empty or null depending on the payload.
    /// </summary>
    public class WeatherFeedItem
    {
        [JsonProperty("STATION")]
        public List<STATION> STATION { get; set; }
    }
}
