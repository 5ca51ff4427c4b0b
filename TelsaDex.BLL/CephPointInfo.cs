/*
 * Holds a point's location together with its text and id; only the location can change after
 * construction.
 */
using System.Drawing;

namespace TelsaDex.BLL
{
    internal class CephPointInfo
    {

        public CephPointInfo(Point loc, string text, string id)
        {
            Location = loc;
            Text = text;
            Id = id;
        }

        public Point Location { get; set; }
        public string Text { get; }
        public string Id { get; }
    }
}
