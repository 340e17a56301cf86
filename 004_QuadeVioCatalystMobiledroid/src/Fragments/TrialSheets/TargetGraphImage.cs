using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.V1;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.TrialSheets
{
    /// <summary>The picture of a target's graph, sized to the screen, drawn from the data recorded on the device.</summary>
    public static class TargetGraphImage
    {
        /// <summary>
        /// The target's values in the chosen date range, one point per interval (trial, day, week, month or year): the
        /// percentage correct for trial and task-analysis targets, otherwise the total (average, count, cumulative or share
        /// of the whole when the graph type says so), drawn as a line over axes, with the average and trend lines when chosen.
        /// Null when the window has no size or there is no organization, which the screen reports as an error.
        /// </summary>
        public static Bitmap GetTargetGraph(this TargetGraph graph, Guid? organizationId, string graphType, string dateRange, string interval,
            IDictionary<string, bool> annotations, IDictionary<string, bool> technicalIndicators, IDictionary<string, bool> settings, int width, int height)
        {
            if (organizationId == null || width <= 0 || height <= 0)
            {
                return null;
            }
            var type = graphType ?? graph.DefaultGraphType ?? "";
            graph.DateRanges.TryGetValue(dateRange ?? graph.DefaultDateRangeLabel, out var range);
            var from = Start(range);
            var samples = Samples(graph.Target).Where(x => x.Time >= from);
            if (Guid.TryParse(type, out var stepId))
            {
                samples = samples.Where(x => x.Key == stepId);
            }
            var on = (IDictionary<string, bool> d, string key) => d != null && d.TryGetValue(key, out var v) && v;
            var percent = graph.Target.TargetKind == (int)TargetKind.DTT || graph.Target.TargetKind == (int)TargetKind.CondDis || graph.Target.TargetKind == (int)TargetKind.TaskAnalysis;
            var buckets = samples.OrderBy(x => x.Time).GroupBy(x => Bucket(x.Time, interval ?? graph.DefaultInterval, type))
                .Select(g => on(settings, "Only Plot First Trial") ? g.Take(1).Select(x => x.Value).ToList() : g.Select(x => x.Value).ToList()).ToList();
            var total = buckets.Sum(b => b.Sum());
            var values = buckets.Select(b => percent || type.StartsWith("Average") ? b.Average()
                : type.Contains("Count") || type.StartsWith("Frequency") ? b.Count
                : type.Contains("Percentage") ? (total == 0 ? 0 : 100 * b.Sum() / total) : b.Sum()).ToList();
            if (type.StartsWith("Cumulative"))
            {
                values = values.Select((v, i) => values.Take(i + 1).Sum()).ToList();
            }
            return Draw(values, percent || type.Contains("Percentage") ? 100 : Math.Max(1, values.DefaultIfEmpty(0).Max() * 1.1),
                on(settings, "Black & White Graph"), on(technicalIndicators, "Average"), on(technicalIndicators, "Trend Line"), width, height);
        }

        /// <summary>The first day of a date range (its option: D5, M3, YTD, MAX...).</summary>
        static DateTime Start(string range)
        {
            var today = DateTime.Today;
            int n = range != null && range.Length > 1 && int.TryParse(range.Substring(1), out var x) ? x : 0;
            return range switch
            {
                "MTD" => new DateTime(today.Year, today.Month, 1),
                "YTD" => new DateTime(today.Year, 1, 1),
                "MAX" or null => DateTime.MinValue,
                _ when range.StartsWith("D") => today.AddDays(1 - n),
                _ when range.StartsWith("M") => today.AddMonths(-n),
                _ when range.StartsWith("Y") => today.AddYears(-n),
                _ => DateTime.MinValue,
            };
        }

        /// <summary>The interval a value falls in: each trial (S, or a graph by trial), day, week, month or year.</summary>
        static DateTime Bucket(DateTime time, string interval, string type) => type.Contains("ByTrial") ? time : interval switch
        {
            "S" => time,
            "W" => time.Date.AddDays(-(((int)time.DayOfWeek + 6) % 7)),
            "M" => new DateTime(time.Year, time.Month, 1),
            "Y" => new DateTime(time.Year, 1, 1),
            _ => time.Date,
        };

        /// <summary>The target's recorded values by its kind (100 or 0 for a trial or step correct or not), with the step of a task analysis.</summary>
        static IEnumerable<(DateTime Time, double Value, Guid Key)> Samples(Target target)
        {
            var session = AppSingleton.Repository.Session;
            IEnumerable<(DateTime, double, Guid)> Of<T>(Func<T, (DateTime, double, Guid)> sample) where T : class, IEntity, new() =>
                session.GetAllByFK<T>("TargetId", target.TargetId).Select(sample).ToList();
            switch (target.TargetKind)
            {
                case (int)TargetKind.DTT:
                case (int)TargetKind.CondDis:
                    return Of<TargetData>(x => (x.LocalTime, x.IndependentResponse ? 100 : 0, Guid.Empty));
                case (int)TargetKind.TaskAnalysis:
                    return Of<TAStepData>(x => (x.LocalTime, x.Correct ? 100 : 0, x.StepId));
                case (int)TargetKind.Duration:
                    return Of<TargetDurationData>(x => (x.LocalTime, x.DurationInSeconds, Guid.Empty));
                case (int)TargetKind.Quantity:
                    return Of<TargetQuantityData>(x => (x.LocalTime, x.Quantity, Guid.Empty));
                case (int)TargetKind.Fluency:
                    return Of<TargetFluencyData>(x => (x.LocalTime, x.DurationInSeconds > 0 ? x.Count * 60.0 / x.DurationInSeconds : 0, Guid.Empty));
                case (int)TargetKind.Toileting:
                    return Of<ToiletData>(x => (x.LocalTime, 1, Guid.Empty));
                case (int)TargetKind.Echoic:
                    return Of<TargetEchoicData>(x => (x.LocalTime, 1, Guid.Empty));
                case (int)TargetKind.Anecdotal:
                    return Of<TargetAnecdoteData>(x => (x.LocalTime, 1, Guid.Empty));
                default:
                    return Enumerable.Empty<(DateTime, double, Guid)>();
            }
        }

        /// <summary>Axes with quarter grid lines, the values as a line with a dot at each, and the average and trend lines.</summary>
        static Bitmap Draw(IList<double> values, double top, bool blackAndWhite, bool average, bool trend, int width, int height)
        {
            var bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            var canvas = new Canvas(bitmap);
            canvas.DrawColor(Color.White);
            float margin = Math.Min(40, Math.Min(width, height) / 4f), left = margin, right = width - margin, bottom = height - margin, up = margin;
            var grid = new Paint { Color = Color.LightGray, StrokeWidth = 1 };
            for (int i = 1; i <= 4; i++)
            {
                canvas.DrawLine(left, bottom - (bottom - up) * i / 4, right, bottom - (bottom - up) * i / 4, grid);
            }
            var axis = new Paint { Color = Color.Gray, StrokeWidth = 2 };
            canvas.DrawLine(left, up, left, bottom, axis);
            canvas.DrawLine(left, bottom, right, bottom, axis);
            float X(double i) => values.Count == 1 ? (left + right) / 2 : left + (float)(i * (right - left) / (values.Count - 1));
            float Y(double v) => bottom - (float)(Math.Min(v, top) / top * (bottom - up));
            var line = new Paint { Color = blackAndWhite ? Color.Black : new Color(30, 136, 229), StrokeWidth = 3 };
            for (int i = 0; i < values.Count; i++)
            {
                if (i > 0) canvas.DrawLine(X(i - 1), Y(values[i - 1]), X(i), Y(values[i]), line);
                canvas.DrawCircle(X(i), Y(values[i]), 5, line);
            }
            if (average && values.Count > 0)
            {
                var mean = values.Average();
                canvas.DrawLine(left, Y(mean), right, Y(mean), new Paint { Color = blackAndWhite ? Color.Gray : new Color(251, 140, 0), StrokeWidth = 2 });
            }
            if (trend && values.Count > 1)
            {
                double mx = (values.Count - 1) / 2.0, my = values.Average();
                double slope = values.Select((v, i) => (i - mx) * (v - my)).Sum() / values.Select((v, i) => (i - mx) * (i - mx)).Sum();
                canvas.DrawLine(X(0), Y(my - slope * mx), X(values.Count - 1), Y(my + slope * mx), new Paint { Color = blackAndWhite ? Color.Gray : new Color(67, 160, 71), StrokeWidth = 2 });
            }
            return bitmap;
        }
    }
}
