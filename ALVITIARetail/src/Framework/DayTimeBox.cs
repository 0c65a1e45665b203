/*
 * A Xamarin.Forms box that shows one weekday and half-hour cell of a DayTimeData grid, painted in
 * one colour when that cell is set and another when it is not. Load must supply the grid before
 * IsActive, SendToggle or Update are used, because all three read the stored data. SendToggle
 * flips the cell in the shared grid and repaints at once.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public class DayTimeBox : BoxView
    {
        private static readonly Color ColorActive = Color.FromHex("#77cba4");
        private static readonly Color ColorInactive = Color.FromHex("#cb7a77");
        private readonly Weekday weekday;
        private readonly Halfhour halfhour;
        private DayTimeData data;

        public Weekday Weekday
        {
            get
            {
                return this.weekday;
            }
        }

        public Halfhour Halfhour
        {
            get
            {
                return this.halfhour;
            }
        }

        public DayTimeBox(Weekday weekday, Halfhour halfhour)
        {
            this.weekday = weekday;
            this.halfhour = halfhour;
        }

        public bool IsActive
        {
            get
            {
                return data[this.weekday, this.halfhour];
            }
        }

        private Point? _center;

        public Point? Center
        {
            // The first read stores Bounds.Center, and later reads return that stored point even
            // after layout moves the box, until null is assigned.
            get { return _center = _center ?? this.Bounds.Center; }
            set { _center = value; }
        }

        /// <summary>
        /// Only keeps a reference, so several boxes can share and change one grid, and the colour
        /// does not change until Update runs.
        /// </summary>
        public void Load(DayTimeData data)
        {
            this.data = data;
        }

        public void SendToggle()
        {
            data[this.weekday, this.halfhour] = !data[this.weekday, this.halfhour];
            Update();
        }

        public void Update()
        {
            if (IsActive)
            {
                BackgroundColor = ColorActive;
            }
            else
            {
                BackgroundColor = ColorInactive;
            }
        }
    }
}
