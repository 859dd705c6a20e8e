// Stand-in for the Plugin.ContactService package (reading the phone's address book), which the package
// registry does not serve. The address book is a text file that ContactServiceSettings.ContactsFile names,
// which the headless host and the tests set: one contact a line, "Name;Number".
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Plugin.ContactService.Abstractions;
using Plugin.ContactService.Shared;
using Plugin.ContactService.Shared.Constants;

namespace Plugin.ContactService.Shared
{
    public class Contact
    {
        public string Name { get; set; }

        public string Number { get; set; }
    }
}

namespace Plugin.ContactService.Shared.Constants
{
    internal static class ContactFileFormat
    {
        public const char Separator = ';';
    }
}

namespace Plugin.ContactService.Abstractions
{
    public interface IContactService
    {
        Task<IList<Contact>> GetContactListAsync();
    }
}

namespace Plugin.ContactService
{
    /// <summary>The stand-in address book.</summary>
    public static class ContactServiceSettings
    {
        /// <summary>Path of the contacts file (UTF-8, "Name;Number" a line); no file means an empty address
        /// book.</summary>
        public static string ContactsFile { get; set; }
    }

    public static class CrossContactService
    {
        public static IContactService Current { get; } = new ContactServiceImplementation();

        sealed class ContactServiceImplementation : IContactService
        {
            public Task<IList<Contact>> GetContactListAsync()
            {
                IList<Contact> contacts = new List<Contact>();
                var path = ContactServiceSettings.ContactsFile;
                if (path == null || !File.Exists(path))
                    return Task.FromResult(contacts);

                foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
                {
                    var separator = line.IndexOf(ContactFileFormat.Separator);
                    if (separator < 0)
                        continue;
                    contacts.Add(new Contact
                    {
                        Name = line.Substring(0, separator).Trim(),
                        Number = line.Substring(separator + 1).Trim()
                    });
                }
                return Task.FromResult(contacts);
            }
        }
    }
}
