/*
 * Joins styled text segments into one string for the editor and keeps a sorted list of character
 * ranges for every non-Plain segment. When a line is rendered, ColorizeLine finds the ranges that
 * overlap it, clips them to the line, and merges a foreground brush and/or bold weight into the
 * line's existing run properties. SetSegments must run first; until then the range list is empty
 * and lines keep their default look.
 */
using Avalonia.Media;
using AvaloniaEdit.Document;
using AvaloniaEdit.Rendering;
using System;
using System.Collections.Generic;
using System.Text;
using Insider.ViewModels.Bug;

namespace Insider.Views.Bug
{
    /// <summary>
    /// Раскрашивает текст по сегментам <see cref="BugTextSegment"/>. Цвета и жирность мёржятся
    /// поверх исходного TextRunProperties каждой строки через ChangeLinePart.
    /// </summary>
    public class BugTextColorizer : DocumentColorizingTransformer
    {
        /// <summary>
        /// Offsets point into the joined text. Ranges are sorted by Start and never overlap,
        /// because each one begins where the builder currently ends. The list is only ever replaced
        /// as a whole.
        /// </summary>
        private List<Span> spans = new List<Span>();

        /// <summary>
        /// Переключает сегменты на новый документ. Возвращает сшитый текст для TextEditor.Text.
        /// Пустые сегменты и сегменты Plain не порождают записи в <see cref="spans"/>.
        /// </summary>
        public string SetSegments(IReadOnlyList<BugTextSegment> segments)
        {
            var builder = new StringBuilder();
            var spans = new List<Span>();
            foreach (var segment in segments)
            {
                if (segment.Style != BugTextStyle.Plain && segment.Text.Length > 0)
                    spans.Add(new Span(builder.Length, builder.Length + segment.Text.Length, segment.Style));
                builder.Append(segment.Text);
            }
            this.spans = spans; // переключаем только после полного сшивания — ColorizeLine не видит полу-сборку
            return builder.ToString();
        }

        protected override void ColorizeLine(DocumentLine line)
        {
            if (spans.Count == 0)
                return;
            // Бинарный поиск первого span, заканчивающегося строго после начала строки.
            int low = 0, high = spans.Count - 1, first = spans.Count;
            while (low <= high)
            {
                var mid = (low + high) / 2;
                if (spans[mid].End > line.Offset)
                {
                    first = mid; high = mid - 1;
                }
                else low = mid + 1;
            }
            // Sorting lets the scan stop at the first range that starts at or after the line's
            // end.
            for (var i = first; i < spans.Count && spans[i].Start < line.EndOffset; i++)
            {
                var span = spans[i];
                var start = Math.Max(span.Start, line.Offset);
                var end = Math.Min(span.End, line.EndOffset);
                // An empty line has Offset equal to EndOffset, so any range that touches it clips
                // to zero length here.
                if (start >= end)
                    continue;                         // соответствия сегментов границам строки не обещано
                var style = span.Style;
                ChangeLinePart(start, end, element =>
                {
                    var props = element.TextRunProperties;
                    var brush = BrushFor(style);
                    if (brush != null)
                        props.SetForegroundBrush(brush);
                    if (style == BugTextStyle.Bold || style == BugTextStyle.RowHeader)
                    {
                        var t = props.Typeface;
                        // Keeps the family and style, but the stretch is always reset to Normal.
                        props.SetTypeface(new Typeface(t.FontFamily, t.Style, FontWeight.Bold, FontStretch.Normal));
                    }
                });
            }
        }

        /// <summary>
        /// Start is inclusive and End is exclusive.
        /// </summary>
        private readonly record struct Span(int Start, int End, BugTextStyle Style);

        /// <summary>Null означает «оставить исходный/дефолтный foreground строки».</summary>
        private static IBrush? BrushFor(BugTextStyle style) => style switch
        {
            BugTextStyle.Detail => Brushes.DarkRed,
            BugTextStyle.Violated => Brushes.Red,
            BugTextStyle.Warning => Brushes.Orange,
            BugTextStyle.Ok => Brushes.DarkViolet,
            BugTextStyle.ParsedValue => Brushes.LimeGreen,
            BugTextStyle.Match => Brushes.SkyBlue,
            BugTextStyle.Parameter => Brushes.DarkCyan,
            BugTextStyle.SessionName => Brushes.DarkOliveGreen,
            BugTextStyle.Procedure => Brushes.DarkSlateGray,
            BugTextStyle.Exception or BugTextStyle.Fatal or BugTextStyle.Error => Brushes.Red,
            BugTextStyle.Warn => Brushes.Orange,
            BugTextStyle.Info => Brushes.SteelBlue,
            BugTextStyle.Debug or BugTextStyle.Trace or BugTextStyle.DateTime => Brushes.Gray,
            BugTextStyle.Sender => Brushes.DarkCyan,
            BugTextStyle.Machine => Brushes.DarkOliveGreen,
            BugTextStyle.Process => Brushes.DarkSlateGray,
            _ => null, // Bold/RowHeader — красим только жирностью; Plain — ничего
        };
    }
}
