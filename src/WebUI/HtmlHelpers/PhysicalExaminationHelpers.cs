/*
 * Renders a tree of examination items as HTML table rows, either read-only (ShowDetails) or as
 * form inputs (ShowDetailsForm). Both walk the items depth-first, writing each item's row before
 * its children's rows, and indent each row by its depth, which DistanceToRoot counts along the
 * Parent chain. Saved values are looked up in details by item id. Formats containing {n}
 * placeholders become inline text boxes through GetHtmlByFormatString. FormatPattern turns the
 * same format into a regex that pulls saved values back into those boxes or picks the checked
 * radio button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Text;
using System.Text.RegularExpressions;
using DomainModel.Entities;

namespace WebUI.HtmlHelpers
{
    /// <summary>
    /// <para>Description: Provides some extension methods to enhance user interface</para>
    /// </summary>
    public static class PhysicalExaminationHelpers
    {
        /// <summary>
        /// Returns the concatenated rows as a string. Details may be null, in which case every
        /// value cell is left empty.
        /// </summary>
        public static string ShowDetails(this HtmlHelper html, IEnumerable<PhysicalExaminationItem> items, IEnumerable<PhysicalExaminationDetail> details)
        {
            StringBuilder sb = new StringBuilder();

            foreach (var item in items)
            {
                TagBuilder tr = new TagBuilder("tr");
                TagBuilder td1 = new TagBuilder("td");
                // A top-level item has depth 0 and gets "padding-left: 0em". Its children (depth
                // 1) are bold with 5px. Deeper items get depth * 2 em, so depth 3 gives
                // "padding-left: 6em".
                if (DistanceToRoot(item) == 1)
                {
                    td1.MergeAttribute("style", "padding-left: 5px; font-weight: bold;");
                }
                else
                {
                    td1.MergeAttribute("style", "padding-left: " + DistanceToRoot(item) * 2 + "em");
                }
                // The name goes in as raw markup, while the saved value below is HTML-encoded by
                // SetInnerText.
                td1.InnerHtml = item.Name;

                TagBuilder td2 = new TagBuilder("td");
                if (details != null)
                {
                    // If several details share an ItemId, only the first one is shown.
                    var detail = details.Where(d => d.ItemId == item.Id).FirstOrDefault();
                    if (detail != null)
                    {
                        td2.SetInnerText(detail.ItemValue);
                    }
                }

                tr.InnerHtml = td1.ToString() + td2.ToString();

                sb.Append(tr.ToString());

                // Recursing right after appending the parent row keeps children directly under
                // their parent in the flat output.
                if (item.Children != null && item.Children.Count() > 0)
                {
                    sb.Append(ShowDetails(html, item.Children, details));
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Uses the same traversal and indentation as ShowDetails, but the value cell holds inputs
        /// named "item-{Id}" or "item-{Id}-{n}", so posted values can be tied back to items.
        /// </summary>
        public static string ShowDetailsForm(this HtmlHelper html, IEnumerable<PhysicalExaminationItem> items, IEnumerable<PhysicalExaminationDetail> details)
        {
            StringBuilder sb = new StringBuilder();

            foreach (var item in items)
            {
                // Get the detail value item with specified id
                PhysicalExaminationDetail detail = null;
                if (details != null)
                {
                    detail = details.Where(d => d.ItemId == item.Id).FirstOrDefault(); ;
                }

                // Generate controls
                TagBuilder tr = new TagBuilder("tr");
                TagBuilder td1 = new TagBuilder("td");
                if (DistanceToRoot(item) == 1)
                {
                    td1.MergeAttribute("style", "padding-left: 5px; font-weight: bold;");
                }
                else
                {
                    td1.MergeAttribute("style", "padding-left: " + DistanceToRoot(item) * 2 + "em");
                }
                td1.InnerHtml = item.Name;

                TagBuilder td2 = new TagBuilder("td");
                // ValueType 1 renders text entry and 2 renders a radio list. Any other value
                // leaves the value cell empty.
                switch (item.ValueType)
                {
                    case 1:
                        // Without a format, one textarea carries the whole value. With a format,
                        // each {n} becomes its own small text box.
                        if (String.IsNullOrEmpty(item.ValueFormat))
                        {
                            TagBuilder textarea = new TagBuilder("textarea");
                            textarea.MergeAttribute("cols", "50");
                            textarea.MergeAttribute("id", "item-" + item.Id);
                            textarea.MergeAttribute("name", "item-" + item.Id);
                            if (detail != null)
                            {
                                textarea.SetInnerText(detail.ItemValue);
                            }
                            td2.InnerHtml = textarea.ToString();
                        }
                        else
                        {
                            if (detail != null)
                            {
                                // Passing the saved value lets the boxes be prefilled from the
                                // parts captured out of it.
                                td2.InnerHtml = GetHtmlByFormatString(item.Id, item.ValueFormat, detail.ItemValue);
                            }
                            else
                            {
                                td2.InnerHtml = GetHtmlByFormatString(item.Id, item.ValueFormat, null);
                            }
                        }
                        break;
                    case 2:
                        // An item with no options gets an empty value cell.
                        if (item.Options != null && item.Options.Count() > 0)
                        {
                            TagBuilder ul = new TagBuilder("ul");
                            ul.MergeAttribute("class", "items");

                            foreach (var option in item.Options)
                            {
                                TagBuilder li = new TagBuilder("li");
                                TagBuilder radio = new TagBuilder("input");
                                radio.MergeAttribute("type", "radio");
                                radio.MergeAttribute("id", "item-" + item.Id + "-" + option.Value);
                                radio.MergeAttribute("name", "item-" + item.Id);
                                radio.MergeAttribute("value", option.Name);
                                // An option is checked when the saved value fits the option name
                                // with each {n} treated as a wildcard, or equals option.Value
                                // ignoring case. For example, option "Other: {1}" checks against
                                // saved "Other: abc".
                                if (detail != null && (Regex.IsMatch(detail.ItemValue, FormatPattern(option.Name, @".*"), RegexOptions.IgnoreCase) || detail.ItemValue.Equals(option.Value, StringComparison.InvariantCultureIgnoreCase)))
                                {
                                    radio.MergeAttribute("checked", "checked");
                                }

                                var label=String.Empty;
                                // If any option of this item contains a {n} placeholder, every
                                // option's label is built by GetHtmlByFormatString. Plain options
                                // then appear as bare text with no label element linked by for.
                                if (!item.Options.Any(o => Regex.IsMatch(o.Name, @"\{\d+\}", RegexOptions.IgnoreCase)))
                                {

                                    TagBuilder labelTag = new TagBuilder("label");
                                    labelTag.MergeAttribute("for", "item-" + item.Id + "-" + option.Value);
                                    labelTag.InnerHtml = option.Name;
                                    label = labelTag.ToString();
                                }
                                else {
                                    label = GetHtmlByFormatString(item.Id, option.Name, null);
                                    // Boxes fill only when the saved value matches this option's
                                    // own format, so the options that were not chosen keep empty
                                    // boxes.
                                    if (detail != null)
                                    {
                                        label = GetHtmlByFormatString(item.Id, option.Name, detail.ItemValue);
                                    }
                                    else
                                    {
                                        label = GetHtmlByFormatString(item.Id, option.Name, null);
                                    }
                                }

                                li.InnerHtml = radio.ToString() + label;
                                ul.InnerHtml += li.ToString();
                            }

                            td2.InnerHtml = ul.ToString();
                        }
                        break;
                }
                tr.InnerHtml = td1.ToString() + td2.ToString();

                sb.Append(tr.ToString());

                // Child rows are rendered recursively with the same details collection.
                if (item.Children != null && item.Children.Count() > 0)
                {
                    sb.Append(ShowDetailsForm(html, item.Children, details));
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Counts parent hops and stops at a null item or a ParentId that is null or 0. An item
        /// whose parent has ParentId 0 gives 0 + 1 = 1. If Parent is not loaded while ParentId is
        /// set, the result is also 1.
        /// </summary>
        private static int DistanceToRoot(PhysicalExaminationItem item)
        {
            if (item == null || item.ParentId == null || item.ParentId.Value == 0)
            {
                return 0;
            }
            return DistanceToRoot(item.Parent) + 1;
        }

        private static string GetHtmlByFormatString(int itemId, string format, string value)
        {
            StringBuilder sb = new StringBuilder();
            // Each match is text before, one placeholder, and text after. For "BP {1}/{2} mmHg"
            // the matches are ("BP ", "{1}", "/") and ("", "{2}", " mmHg"). The text between
            // placeholders is taken by the earlier match only, so it is written once.
            MatchCollection matches = Regex.Matches(format, @"([^\{\}]*)(\{\d+\})([^\{\}]*)", RegexOptions.IgnoreCase);
            if (matches != null && matches.Count > 0)
            {
                List<string> matchvalues = new List<string>();
                int valueIndex = 0;
                if (!String.IsNullOrEmpty(value))
                {

                    // For the example format the pattern is "^BP\ (.*)/(.*)\ mmHg$", so the value
                    // "BP 120/80 mmHg" yields "120" and "80".
                    Match valueMatch = Regex.Match(value, FormatPattern(format, @"(.*)"), RegexOptions.IgnoreCase);
                    if (valueMatch.Success)
                    {
                        for (int i = 1; i < valueMatch.Groups.Count; i++)
                        {
                            matchvalues.Add(valueMatch.Groups[i].Value);
                        }
                    }
                }
                foreach (Match match in matches)
                {
                    for (int i = 1; i < match.Groups.Count; i++)
                    {
                        Match idMatch = Regex.Match(match.Groups[i].Value, @"^\{(\d+)\}$", RegexOptions.IgnoreCase);
                        if (idMatch.Success)
                        {
                            TagBuilder textbox = new TagBuilder("input");
                            textbox.MergeAttribute("type", "text");
                            textbox.MergeAttribute("class", "textbox");
                            textbox.MergeAttribute("id", "item-" + itemId + "-" + idMatch.Groups[1].Value);
                            textbox.MergeAttribute("name", "item-" + itemId + "-" + idMatch.Groups[1].Value);
                            textbox.MergeAttribute("style", "width: 50px; text-align: center;");
                            // valueIndex walks the captured groups in placeholder order, so the
                            // nth box gets the nth capture whatever its {n} number is. If the
                            // value did not match, the list is empty and the boxes stay blank.
                            if (matchvalues.Count() > 0)
                            {
                                textbox.MergeAttribute("value", matchvalues[valueIndex++]);
                            }
                            sb.Append(textbox.ToString());
                        }
                        else
                        {
                            sb.Append(match.Groups[i].Value);
                        }
                    }
                }
            }
            else
            {
                // A format without placeholders is returned unchanged as plain text.
                sb.Append(format);
            }

            return sb.ToString();
        }

        /// <summary>
        /// 把含 {n} 占位符的格式转成匹配整个值的正则：其余文字按原样匹配，占位符换成 placeholder
        /// </summary>
        private static string FormatPattern(string format, string placeholder)
        {
            // Splitting on {n} and escaping each literal piece makes spaces and symbols match
            // exactly. For example, "Other: {1}" with ".*" becomes "^Other:\ .*$".
            return "^" + String.Join(placeholder, Regex.Split(format, @"\{\d+\}").Select(s => Regex.Escape(s))) + "$";
        }
    }
}
