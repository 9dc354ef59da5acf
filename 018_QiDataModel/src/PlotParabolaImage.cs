/*
 * Draws eleven hard-coded sample points, with X from -2.4 to 2.6 and Y from 175 to 181, as a
 * scatter plot into a 600x400 PNG at the given path, and returns true once the file is written.
 * Both axes map linearly onto the area inside a 50-pixel margin, with the vertical axis at the
 * horizontal centre and the horizontal axis along the bottom edge.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using QiDataModel;

namespace QiDataModel
{
    public class PlotParabolaImage
    {
        public bool SaveParabolaImage(string filelocation)
        {
            List<double> values = new List<double> { 175, 176, 178, 180, 181, 181, 180, 180, 178, 176, 175 };
            double minValue = values.Min();
            double maxValue = values.Max();

            int imageWidth = 600;
            int imageHeight = 400;
            int margin = 50;

            Bitmap image = new Bitmap(imageWidth, imageHeight);
            using (Graphics graphics = Graphics.FromImage(image))
            {
                var blackPen = new Pen(Color.White);

                // Y-axis at x=0 (i.e., middle of the graph)
                int xZero = margin + (imageWidth - 2 * margin) / 2;
                graphics.DrawLine(blackPen, xZero, margin, xZero, imageHeight - margin);

                // Y-axis labels
                for (int yVal = (int)minValue; yVal <= (int)maxValue; yVal++)
                {
                    // Maps a Y value onto the 300-pixel plot height, inverted so larger values sit
                    // higher; for example 178 gives 350 - 3 * 300 / 6 = 200.
                    int yPos = (int)(imageHeight - margin - (yVal - minValue) * (imageHeight - 2 * margin) / (maxValue - minValue));
                    graphics.DrawString(yVal.ToString(), SystemFonts.DefaultFont, Brushes.Black, xZero - 40, yPos - 10);
                }

                // X-axis range
                double minY = -3;
                double maxY = 3;

                // X-axis at y=max (i.e., bottom of the graph)
                graphics.DrawLine(blackPen, margin, imageHeight - margin, imageWidth - margin, imageHeight - margin);

                // X-axis labels
                for (int xVal = (int)minY; xVal <= (int)maxY; xVal++)
                {
                    // Maps -3..3 onto the 500-pixel plot width; -3 lands at 50 and 0 at 300,
                    // matching xZero, so the vertical axis sits at data x = 0.
                    int xPos = margin + (int)((xVal - minY) * (imageWidth - 2 * margin) / (maxY - minY));
                    graphics.DrawString(xVal.ToString(), System.Drawing.SystemFonts.DefaultFont, Brushes.Black, xPos - 10, imageHeight - margin + 5);
                }

                // Plot values
                List<double> Xvalue = new List<double> { -2.4, -2.15, -1.9, -1.5, -1.1, 0.1, 1.3, 1.7, 2.1, 2.35, 2.6 };
                // Xvalue and values are paired by index, and both hold eleven entries.
                for (int k = 0; k < Xvalue.Count; k++)
                {
                    double x = Xvalue[k];              // X position in data space
                    double y = values[k];              // Y value
                    int plotX = margin + (int)((x - minY) * (imageWidth - 2 * margin) / (maxY - minY));
                    int plotY = (int)(imageHeight - margin - (y - minValue) * (imageHeight - 2 * margin) / (maxValue - minValue));
                    // Each point is a 1x1 rectangle outline in the same pen as the axes.
                    graphics.DrawRectangle(blackPen, plotX, plotY, 1, 1);
                }
            }

            image.Save(filelocation, System.Drawing.Imaging.ImageFormat.Png);
            // The image is saved before it is disposed, because the bitmap is no longer usable
            // after Dispose.
            image.Dispose();

            return true;
        }
    }
}
