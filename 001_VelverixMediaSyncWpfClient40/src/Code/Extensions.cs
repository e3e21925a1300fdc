using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Threading;
using WpfClient40.DB.Entities;

namespace Velverix.MediaSync.WpfClient40.Code
{
    /// <summary>
    /// Conversions between the server's values and .NET's. Java times are milliseconds since
    /// 1970-01-01 with no time zone applied either way, so a time of day stored as milliseconds
    /// since midnight gives back the same time of day.
    /// </summary>
    public static class Extensions
    {
        private static readonly DateTime JavaEpoch = new DateTime(1970, 1, 1);

        public static DateTime GetDateTime(this long javaTime)
        {
            return JavaEpoch.AddMilliseconds(javaTime);
        }

        public static long GetJavaTime(this DateTime dateTime)
        {
            return (long)(dateTime - JavaEpoch).TotalMilliseconds;
        }

        /// <summary>
        /// MediaSync numbers the weekdays from Monday 1 to Sunday 7.
        /// </summary>
        public static int GetMediaSyncValue(this DayOfWeek dayOfWeek)
        {
            return dayOfWeek == DayOfWeek.Sunday ? 7 : (int)dayOfWeek;
        }

        public static DayOfWeek NextDay(this DayOfWeek dayOfWeek)
        {
            return (DayOfWeek)(((int)dayOfWeek + 1) % 7);
        }

        /// <summary>
        /// Two nulls are equal; a null never equals a value.
        /// </summary>
        public static bool NullableEquals<T>(this T? value, T? other) where T : struct
        {
            if (!value.HasValue || !other.HasValue)
            {
                return value.HasValue == other.HasValue;
            }
            return value.Value.Equals(other.Value);
        }

        public static bool SameItemsSameOrder(this List<long> list, List<long> other)
        {
            return other != null && list.SequenceEqual(other);
        }

        /// <summary>
        /// MD5 of the data as lower-case hex, the form of MediaEntity.Hash.
        /// </summary>
        public static string GetMd5Hash(this byte[] data)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(data).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// The path of a downloaded media file in FileManager.MediaPath.
        /// </summary>
        public static string GetPathFromFileName(this string fileName)
        {
            return FileManager.MediaPath + "\\" + fileName;
        }

        /// <summary>
        /// The body of a history post: the plays without their database links.
        /// </summary>
        public static object GetJSON(this List<HistoryEntity> list)
        {
            return list.Select(x => new { fileId = x.FileId, playDuration = x.PlayDuration, timeStamp = x.TimeStamp }).ToList();
        }

        /// <summary>
        /// Runs the action once on the dispatcher's thread after the delay.
        /// </summary>
        public static void DelayInvoke(this Dispatcher dispatcher, TimeSpan delay, Action action)
        {
            new DispatcherTimer(delay, DispatcherPriority.Normal, (sender, e) =>
            {
                ((DispatcherTimer)sender).Stop();
                action();
            }, dispatcher);
        }
    }
}
