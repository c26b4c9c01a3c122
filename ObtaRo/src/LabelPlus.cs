/*
 * Extends Label with bindable border, HTML text and accessibility properties, and with a way to
 * register link ranges over the text. AddLink hands each link straight to AddLinkEvent when the
 * event has a subscriber. Without one, it stores a delegate in delayedLinks that repeats the same
 * call later. The queue keeps links in the order they were added, so draining it once a subscriber
 * exists replays them in that order through the event.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using GC_XamarinLib;
using System;

namespace ObtaRo
{
    public class LabelPlus : Label
    {
        /// <summary>
        /// The three border properties bind one way by default and start with no border: radius 0,
        /// width 0 and the default colour.
        /// </summary>
        public static readonly BindableProperty BorderRadiusProperty = BindableProperty.Create<LabelPlus, int>(p => p.BorderRadius,
                                                                                                      defaultValue: 0,
                                                                                                      defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create<LabelPlus, Color>(p => p.BorderColour,
                                                                                                      defaultValue: Color.Default,
                                                                                                      defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create<LabelPlus, double>(p => p.BorderWidth,
                                                                                                      defaultValue: 0,
                                                                                                      defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// The event arguments come in the same order as AddLink's parameters: start, end, style,
        /// colour, action and id.
        /// </summary>
        public event Action<int, int, UnderlineStyle, Color, Action<LabelPlus, string>, string> AddLinkEvent;

        public enum UnderlineStyle { Solid, Dashed, SolidThick, DashedThick };
        public delegate void LinkDelay();
        /// <summary>
        /// Stays null until the first link is queued without a subscriber. Invoking an entry calls
        /// AddLink again, so an entry drained while there is still no subscriber is simply put back
        /// at the end of the queue.
        /// </summary>
        public Queue<LinkDelay> delayedLinks;

        public int BorderRadius
        {
            get { return (int)GetValue(BorderRadiusProperty); }
            set { SetValue(BorderRadiusProperty, value); }
        }

        public Color BorderColour
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public double BorderWidth
        {
            get { return (double)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        /// <summary>
        /// Holds an HTML string that defaults to null; the label only stores it.
        /// </summary>
        public static readonly BindableProperty FormattedTextHTMLProperty = BindableProperty.Create<LabelPlus, string>(p => p.FormattedTextHtml, default(string));
        public string FormattedTextHtml
        {
            get { return (string)GetValue(FormattedTextHTMLProperty); }
            set { SetValue(FormattedTextHTMLProperty, value); }
        }
        /// <summary>
        /// A11yDefault and A11yEnabled both start as true, and the A11y text starts as null.
        /// </summary>
        public static readonly BindableProperty A11yDefaultProperty = BindableProperty.Create<LabelPlus, bool>(p => p.A11yDefault, defaultValue: true);
        public bool A11yDefault
        {
            get { return (bool)GetValue(A11yDefaultProperty); }
            set { SetValue(A11yDefaultProperty, value); }
        }

        public static readonly BindableProperty A11yEnabledProperty = BindableProperty.Create<LabelPlus, bool>(p => p.A11yEnabled, defaultValue: true);
        public bool A11yEnabled
        {
            get { return (bool)GetValue(A11yEnabledProperty); }
            set { SetValue(A11yEnabledProperty, value); }
        }

        public static readonly BindableProperty A11yProperty = BindableProperty.Create<LabelPlus, string>(p => p.A11y, default(string));
        public string A11y
        {
            get { return (string)GetValue(A11yProperty); }
            set { SetValue(A11yProperty, value); }
        }

        /// <summary>
        /// A plain auto-property rather than a bindable one, so it cannot be bound, raises no
        /// change notification and starts as false.
        /// </summary>
        public bool InitText
        {
            get;
            set;
        }

        // If there's no event, we store the links up in a queue
        public void AddLink(int start, int end, UnderlineStyle style, Color color, Action<LabelPlus, string> action, string id)
        {
            // The null check means that links added before any subscriber exists are not lost but
            // held in the queue.
            if (AddLinkEvent != null)
            {
                AddLinkEvent(start, end, style, color, action, id);
            }
            else
            {
                if (delayedLinks == null)
                {
                    delayedLinks = new Queue<LinkDelay>();
                }
                // The lambda captures all six arguments, so the deferred call repeats the original
                // request unchanged.
                delayedLinks.Enqueue(() => { AddLink(start, end, style, color, action, id); });
            }
        }
    }
}
