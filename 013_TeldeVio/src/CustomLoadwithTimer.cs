/*
 * Holds a load value in ohms paired with a time in milliseconds.
 */
using AppFrameWork;
using System;

namespace TeldeVio
{
    public class CustomLoadwithTimer
    {
        public Double LoadinOhms = 0;
        public Double TimeinMilliSecs = 0;
    }
}
