/*
 * Supplies ASP.NET Core Data Protection with key XML read from one fixed file under the
 * application's base directory.
 */
using Microsoft.AspNetCore.DataProtection.Repositories;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Elvevo.Cloud.Configure
{
    public class XmlRepository : IXmlRepository
    {
        private readonly string filename;
        public XmlRepository()
        {
            filename = Path.Combine(AppContext.BaseDirectory, "secure", "milk.config.key");
        }

        public IReadOnlyCollection<XElement> GetAllElements()
        {
            // Reads the file again on every call and returns it as the only element; XElement.Load
            // throws if the file is missing or is not well-formed XML.
            return new List<XElement> { XElement.Load(filename) };
        }

        public void StoreElement(XElement element, string friendlyName)
        {
        }
    }
}
