/*
 * Extends a check with the state a serving row displays: a first-in-line flag, a font size and an
 * opacity. Each setter raises a change notification under its own property name.
 */
namespace QueueDisplay.Model
{
    public class ServingCheck : CheckBase
    {
        private bool isfirst;
        private double fontSize;
        private double opacity;

        public bool IsFirst
        {
            get
            {
                return isfirst;
            }
            set
            {
                isfirst = value;
                // The event is raised even when the value is unchanged, so bound views refresh on
                // every set.
                this.RaisePropertyChangedEvent("IsFirst");
            }
        }

        public double FontSize
        {
            get
            {
                return fontSize;
            }
            set
            {
                fontSize = value;
                this.RaisePropertyChangedEvent("FontSize");
            }
        }

        public double Opacity
        {
            get
            {
                return opacity;
            }
            set
            {
                opacity = value;
                this.RaisePropertyChangedEvent("Opacity");
            }
        }
    }
}
