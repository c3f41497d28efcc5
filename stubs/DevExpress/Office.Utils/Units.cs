// Stand-in for DevExpress.Office.Utils.Units: conversion from documents units (1/300 inch) to pixels.
using System.Drawing;

namespace DevExpress.Office.Utils
{
    public static class Units
    {
        public static Rectangle DocumentsToPixels(Rectangle rect, float dpiX, float dpiY)
        {
            return Rectangle.FromLTRB(Px(rect.Left, dpiX), Px(rect.Top, dpiY), Px(rect.Right, dpiX), Px(rect.Bottom, dpiY));
        }

        static int Px(int documents, float dpi) { return (int)System.Math.Round(documents * dpi / 300.0); }
    }
}
