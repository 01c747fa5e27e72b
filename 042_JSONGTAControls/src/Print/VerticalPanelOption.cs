/*
 * Stacks VerticalItemOption children downward from Top, each starting where the previous visible
 * one ends, then applies them.
 */
using FastReport;

namespace JSON.GTA.Controls.Print
{
    public class VerticalPanelOption : GroupOption
    {
        public VerticalPanelOption()
        {

        }

        public float Top { get; set; }

        public override bool Process(Report report)
        {
            if (Options != null)
            {
                var top = Top;
                // Example: Top 10 and heights 20, hidden, 15 give tops 10, 30, 30.
                foreach (VerticalItemOption o in Options)
                {
                    o.Top = top;
                    top += o.GetHeight(report);
                }
                base.Process(report);

                return true;
            }

            return false;
        }
    }
}
