// Stand-in for the game's common library (BS_GameCommon): logging, a row of a CSV table, and the
// timer that runs on the game's frame.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BS_GameCommon
{
    public static class LogUtil
    {
        public static void Log(string message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>
    /// One row of a CSV table, read by column name. An empty number cell reads as 0.
    /// </summary>
    public class CsvRecord
    {
        readonly List<string> columns;
        readonly List<string> cells;

        public CsvRecord(IEnumerable<string> columns, IEnumerable<string> cells)
        {
            this.columns = new List<string>(columns);
            this.cells = new List<string>(cells);
        }

        public string StringValue(string column)
        {
            int index = columns.IndexOf(column);
            return index >= 0 && index < cells.Count ? cells[index] : null;
        }

        /// <summary>
        /// An extend string cell is taken as it is.
        /// </summary>
        public string ExtendStringValue(string column)
        {
            return StringValue(column);
        }

        public int IntValue(string column)
        {
            string cell = StringValue(column);
            return string.IsNullOrEmpty(cell) ? 0 : int.Parse(cell, CultureInfo.InvariantCulture);
        }

        public ulong UlongValue(string column)
        {
            string cell = StringValue(column);
            return string.IsNullOrEmpty(cell) ? 0 : ulong.Parse(cell, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A timer on the game's frame: the host calls Update each frame with the seconds that passed,
    /// and every started timer gets OnTimeIsUp with them.
    /// </summary>
    public class SystemTimer
    {
        static readonly List<SystemTimer> running = new List<SystemTimer>();

        public static void Update(float seconds)
        {
            foreach (var timer in running.ToArray())
            {
                timer.OnTimeIsUp(seconds);
            }
        }

        public void Start()
        {
            if (!running.Contains(this))
            {
                running.Add(this);
            }
        }

        public void Stop()
        {
            running.Remove(this);
        }

        public bool IsRun()
        {
            return running.Contains(this);
        }

        public virtual void OnTimeIsUp(float seconds)
        {
        }
    }
}
