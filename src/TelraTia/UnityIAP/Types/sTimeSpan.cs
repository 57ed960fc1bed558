using System;

using UnityEngine;

namespace TelraTia.UnityIAP.Types {
    /// <summary>
    /// Used serializable type for <see cref="TimeSpan"/> that is inspectable in Unity 
    /// Editor.
    /// </summary>
    [Serializable]
    public struct sTimeSpan {
        /// <summary>
        /// Average number of days per month; used to estimate a <see cref="TimeSpan"/> from
        /// the input values.
        /// </summary>
        private const Single AVERAGE_DAYS_PER_MONTH = 30.436874f;

        /// <summary>
        /// Average number of days per year; used to estimate a <see cref="TimeSpan"/> from
        /// the input values.
        /// </summary>
        private const Single AVERAGE_DAYS_PER_YEAR = 365.2425f;

        [Range(0, 100)]
        [SerializeField]
        [Tooltip("The years component of the time interval.")]
        public Int32 Years;

        [Range(0, 12)]
        [SerializeField]
        [Tooltip("The months component of the time interval.")]
        public Int32 Months;

        [Range(0, 365)]
        [SerializeField]
        [Tooltip("The days component of the time interval.")]
        public Int32 Days;

        /// <summary>
        /// Upper bounds of 24 hours and 60 minutes or seconds are allowed; TimeSpan carries them
        /// over into the next unit rather than failing.
        /// </summary>
        [Range(0, 24)]
        [SerializeField]
        [Tooltip("The hours component of the time interval.")]
        public Int32 Hours;

        [Range(0, 60)]
        [SerializeField]
        [Tooltip("The minutes component of the time interval.")]
        public Int32 Minutes;

        [Range(0, 60)]
        [SerializeField]
        [Tooltip("The seconds component of the time interval.")]
        public Int32 Seconds;

        /// <summary>
        /// Converts an <see cref="sTimeSpan"/>, e.g. set in Unity Editor Inspector view
        /// to a true <see cref="TimeSpan"/>.
        /// </summary>
        public TimeSpan ToTimeSpan() {
            // NOTE: Date is estimated.
            Int32 days = this.Days;
            // Each product is cut to whole days on its own, so 1 month adds 30 days and 2 months
            // add 60, not 61.
            days += (Int32)(Months * AVERAGE_DAYS_PER_MONTH);
            // One year adds 365 days; 100 years add 36524, well inside the Int32 and TimeSpan
            // limits.
            days += (Int32)(Years * AVERAGE_DAYS_PER_YEAR);

            // Construct the underlying time-span object of this 'sTimeSpan' struct.
            return new TimeSpan(days, Hours, Minutes, Seconds);
        }
    }
}
