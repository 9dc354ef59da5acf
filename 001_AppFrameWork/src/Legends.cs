/*
 * Holds one legend entry's name, value and color; the parameterless constructor defaults to empty
 * strings and white.
 */
using System;
using System.Drawing;

namespace AppFrameWork
{
    public class Legends
    {
        public String Name;
        public String Value;
        public Color Color;

        public Legends()
        {
            Name = "";
            Value = "";
            Color = Color.White;
        }

        public Legends(String name, String value, Color color)
        {
            Name = name;
            Value = value;
            Color = color;
          
        }
    }
}
