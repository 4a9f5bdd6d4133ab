/*
 * Maps a hot button's glyphicon name to a WPF Image of a bundled PNG, accepting only names in a
 * fixed list. The lookup is an exact, case-sensitive match against GlyphiconNames. Any other name,
 * including null, yields null, so callers must handle a button that has no image.
 */
using DatabaseService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Discover.Ui.Helpers
{
    public static class HotButtonExtension
    {
        /// <summary>
        /// Each entry needs a PNG of the same name under Images/Glyphicons, because the image URI
        /// is built directly from the name.
        /// </summary>
        public static List<string> GlyphiconNames = new List<string>()
        {
            "Apple",
            "Banana",
            "Bottle",
            "Bread",
            "Cheese",
            "Cheese2",
            "Cheeseburger",
            "Chicken",
            "Crackers",
            "Croissant",
            "Cupcake",
            "Cupcake2",
            "Cupcake3",
            "Donut",
            "Eggs",
            "Fries",
            "HotBeverageLG",
            "HotBeverageMED",
            "HotBeverageSM",
            "HotCoffee",
            "Hotdog",
            "HotMeal",
            "HotTea",
            "IceCream",
            "Milk",
            "Noodles",
            "Orange",
            "Pasta",
            "Pizza",
            "PizzaSlice",
            "PizzaWithSlice",
            "Popsicle",
            "RXBottle",
            "Soda",
            "Soup",
            "Sushi"
        };

        public static Image GetGlypiconImage(this HotButton hotButton)
        {
            Image returnGlyphiconImage = null;

            if (GlyphiconNames.Contains(hotButton.GlyphiconName))
            {
                // Uniform stretch scales the glyph to fit its space while keeping its aspect
                // ratio.
                returnGlyphiconImage = new Image
                {
                    Source = new BitmapImage(new Uri("../Images/Glyphicons/" + hotButton.GlyphiconName + ".png", UriKind.Relative)),
                    Stretch = System.Windows.Media.Stretch.Uniform
                };
            }

            return returnGlyphiconImage;
        }
    }
}
