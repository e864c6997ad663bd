/*
 * Shows the entries of an IToDict source as name/value rows in a two-column Xamarin.Forms grid,
 * through one lazily created shared helper. When isinitialized is false, Refresh builds one row of
 * two labels per key. Later calls reuse those labels by position, overwrite each value and color
 * it red if it changed or white if not. Callers pass false once, then true with the same grid,
 * keys and sort flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TeslaCoreForms.TeslaCoreBase;
using Xamarin.Forms;

namespace TeslaCoreForms.Views
{
    public class ItemsPageHelper
    {
        private static ItemsPageHelper _instance;
        private ItemsPageHelper()
        {
        }

        public static ItemsPageHelper Instance
        {
            get{
                // Created on first read of Instance; every later read returns that same object.
                if (_instance ==null)
                {
                    _instance = new ItemsPageHelper();
                }   
                return _instance;
            }
        }

        /// <summary>
        /// The dictionary is rebuilt from tb on each call; every path shown returns true.
        /// </summary>
        public bool Refresh(IToDict tb, Grid grid,bool isinitialized,bool sort)
        {
            int row = 0;

            Color c;
            var dic = tb.ToDict();
            // On the first call, reset the grid to two equal-width columns with no rows and no labels.
            if(!isinitialized)
            {
                grid.Children.Clear();
                grid.ColumnDefinitions=new ColumnDefinitionCollection();
                grid.RowDefinitions = new RowDefinitionCollection();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width= new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }
            // キー一覧
            List<string> keys = (from x in dic.Keys select x).ToList<string>();
            // With sort off, rows follow the dictionary's key enumeration order.
            if (sort)
            {
                keys.Sort();
            }
            foreach (var item in keys)
            {
                if (!isinitialized)
                {
                    // Backgrounds alternate by row, so rows 0 and 2 are black and row 1 is dim
                    // gray.
                    if (row%2==0)
                    {
                        c = Color.Black;
                    }
                    else
                    {
                        c = Color.DimGray;
                    }
                    var l1 = new Label
                    {
                        Text = item,
                        BackgroundColor = c,
                        TextColor = Color.White,
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                    };
                    var l2 = new Label
                    {
                        Text = dic[item],
                        BackgroundColor = c,
                        TextColor = Color.White,
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                    };
                    // One auto-height row is added per key, so the row count matches the key
                    // count.
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    grid.Children.Add(l1, 0, row);
                    grid.Children.Add(l2, 1, row);
                }
                else
                {
                    // Children were added in pairs, name then value, so a row's value label is
                    // at index row*2+1 (row 3 is child 7). This needs the same keys in the same
                    // order, and the same sort flag, as the first call.
                    var l = (Label)grid.Children[row * 2 + 1];
                    if (l.Text != dic[item])
                    {
                        l.TextColor = Color.Red;
                    }
                    else
                    {
                        l.TextColor = Color.White;
                    }

                    l.Text = dic[item];
                }
                // Counts every key in both branches, keeping the child index in step.
                row++;
            }
            return true;
        }
    }
}
