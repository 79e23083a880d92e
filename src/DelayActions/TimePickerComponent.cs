/*
 * Edits a duration with two drop-downs, one for minutes and one for seconds, each offering 0 to
 * 59. The parent's total in seconds arrives through TimeSpan and is split into the two fields on
 * each parameter update. A pick in either drop-down stores the new part and reports the recombined
 * total through OnTimeChange. The parent is expected to pass that total back as TimeSpan, which
 * keeps the two fields and the stored value in step.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Pelvevan.Blazor.Editor.Components.Actions.DelayActions
{
    public class TimePickerComponent : PelvevanSolutionComponentBase
    {
        public int Minuts { get; set; } = 0;
        public int Second { get; set; } = 0;
        [Parameter] public int TimeSpan { get; set; }

        [Parameter] public EventCallback<int> OnTimeChange { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dialog-container");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "time");

            builder.OpenComponent<InputSelect<int>>(6);
            builder.AddComponentParameter(7, "ValueChanged",
                EventCallback.Factory.Create<int>(this, minuts => MinutsChanged(minuts)));
            builder.AddComponentParameter(8, "Value", Minuts);
            // InputSelect needs a ValueExpression; this one names the Minuts property that the
            // drop-down displays.
            builder.AddComponentParameter(9, "ValueExpression", (Expression<Func<int>>)(() => Minuts));
            builder.AddComponentParameter(10, "class", "time-input");
            builder.AddAttribute(11, "ChildContent", TimeOptions(12, "m"));
            builder.CloseComponent();

            builder.AddMarkupContent(16, "\n        ");
            builder.AddMarkupContent(17, "<span class=\"pl-0\" style=\"font-weight:700\"> : </span>\n\n        ");

            builder.OpenComponent<InputSelect<int>>(18);
            builder.AddComponentParameter(19, "ValueChanged",
                EventCallback.Factory.Create<int>(this, seconds => SecondsChanged(seconds)));
            builder.AddComponentParameter(20, "Value", Second);
            builder.AddComponentParameter(21, "ValueExpression", (Expression<Func<int>>)(() => Second));
            builder.AddComponentParameter(22, "class", "time-input");
            builder.AddAttribute(23, "ChildContent", TimeOptions(24, "s"));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the 60 option elements for one drop-down, values 0 to 59 labelled with the unit,
        /// such as "5 s". Every option reuses sequence, sequence+1 and sequence+3, so the calls
        /// with 12 and 24 take 12 to 15 and 24 to 27 without touching the surrounding literals.
        /// </summary>
        private static RenderFragment TimeOptions(int sequence, string unit)
        {
            return options =>
            {
                foreach (int value in Enumerable.Range(0, 60))
                {
                    options.OpenElement(sequence, "option");
                    options.AddAttribute(sequence + 1, "value", value);
                    options.AddContent(sequence + 3, $"{value} {unit}");
                    options.CloseElement();
                }
            };
        }

        /// <summary>
        /// Splits the incoming total, for example 125 becomes 2 minutes and 5 seconds. A negative
        /// total leaves both fields as they are.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (TimeSpan >= 0)
            {
                this.Minuts = TimeSpan / 60;
                this.Second = TimeSpan % 60;
            }
        }

        private void MinutsChanged(int time)
        {
            Minuts = time;
            CallBack();
        }

        private void SecondsChanged(int time)
        {
            Second = time;
            CallBack();
        }

        private void CallBack()
        {
            // Recombines the two fields into seconds: 2 minutes and 5 seconds give 125. Because
            // both drop-downs stop at 59, the largest total the picker sends is 3599.
            OnTimeChange.InvokeAsync(((Minuts * 60) + Second));
        }
    }
}
