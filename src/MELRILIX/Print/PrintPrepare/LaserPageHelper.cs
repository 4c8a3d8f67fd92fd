using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MELRILIX.Print.DataAccess.Classes;

namespace MELRILIX.Print.PrintPrepare
{
    /// <summary>
    /// Reads the laser pages of the tax system's forms from the print offset data
    /// (<see cref="DBComponent.OffsetDataPath"/>): LaserPage records (form, page name, voucher)
    /// under the matching TaxSystem, in file order.
    /// </summary>
    public static class LaserPageHelper
    {
        /// <summary>Each laser form's pages, in order, by form name; empty when the data file holds none.</summary>
        public static Dictionary<string, List<LaserPage>> GetLaserPageValues(int year, string country, string shortCode)
        {
            var laserPages = new Dictionary<string, List<LaserPage>>(StringComparer.OrdinalIgnoreCase);
            XElement taxSystem;
            using (DBComponent component = new DBComponent())
            {
                taxSystem = component.TaxSystem(year, country, shortCode);
            }

            foreach (XElement page in taxSystem.Elements("LaserPage"))
            {
                string form = (string)page.Attribute("form");
                List<LaserPage> pages;
                if (!laserPages.TryGetValue(form, out pages))
                {
                    laserPages[form] = pages = new List<LaserPage>();
                }

                pages.Add(new LaserPage { Name = (string)page.Attribute("name"), Voucher = (string)page.Attribute("voucher") });
            }

            return laserPages;
        }
    }
}
