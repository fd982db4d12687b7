/*
 * Holds an integer rectangle and writes it into XML as a position element with one properties
 * child listing the names x,y,width,height and their values. It compares rectangles by size only.
 */
using System.Xml;

namespace garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces
{
    public class Position
    {
        int x, y;
        int width, height;

        public Position(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Position()
        {
            this.x = 0;
            this.y = 0;
            this.width = 0;
            this.height = 0;
        }

        public int X
        {
            get { return x; }
            set { x = value; }
        }

        public int Y
        {
            get { return y; }
            set { y = value; }
        }

        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        /// <summary>
        /// Nothing is appended when the element has no owner document; for x 0, y 0, width 1024 and
        /// height 768 the values attribute reads "0,0,1024,768".
        /// </summary>
        public void AppendConcreteContent(XmlElement element)
        {
            if (element.OwnerDocument != null)
            {
                XmlElement positionElement = element.OwnerDocument.CreateElement("position");
                XmlElement property = element.OwnerDocument.CreateElement("properties");
                property.SetAttribute("names", "x,y,width,height");
                property.SetAttribute("values", string.Format("{0},{1},{2},{3}", x, y, width, height));
                positionElement.AppendChild(property);
		
                element.AppendChild(positionElement);
            }
        }

	
        /// <summary>
        /// True when a is smaller in height or in width; coordinates are ignored. Both a &lt; b and
        /// a &gt; b can hold, e.g. a 100 wide and 50 high against b 80 wide and 60 high.
        /// </summary>
        public static bool operator < (Position a, Position b)
        {
            if 
                (
                    (a.height < b.height) 
                    ||
                    (a.width < b.width)
                )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirror of &lt;: true when b is smaller than a in height or in width.
        /// </summary>
        public static bool operator >(Position a, Position b)
        {
            if 
                (
                     (b.height < a.height)
                    ||
                    (b.width < a.width)
                )
            {
                return true;
            }
            return false;
        }
    }
}
