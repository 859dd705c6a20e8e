// Stands in for the phone: starts the app as Android starts MainActivity, prints the current page as text after
// every command and takes the user's taps and typing from standard input, one command a line.
using System;

namespace PRIBETRO.Stubs.Host
{
    public static class Program
    {
        private const string Help = "comandos: tap <texto ou nome> | type <entrada> <texto> | complete <entrada> | pick <lista> <item> | answer <botão> | scroll <lista> | scan <código> | photo <arquivo> | contacts <arquivo> | back | menu | show | quit";

        public static int Main(string[] args)
        {
            string api = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--api" && i + 1 < args.Length)
                {
                    api = args[++i];
                }
            }

            using (var session = AppSession.Start(api))
            {
                Console.WriteLine(Help);
                Console.WriteLine();
                Console.WriteLine(session.Render());
                string line;
                while (!session.Closed && (line = Console.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0)
                    {
                        continue;
                    }

                    if (Console.IsInputRedirected)
                    {
                        Console.WriteLine("> " + line);
                    }

                    string command = FirstWord(line, out string rest);
                    try
                    {
                        switch (command)
                        {
                            case "tap":
                                session.Tap(rest);
                                break;
                            case "type":
                                session.Type(FirstWord(rest, out string text), Unquote(text));
                                break;
                            case "complete":
                                session.Complete(Unquote(rest));
                                break;
                            case "pick":
                                session.Pick(FirstWord(rest, out string item), Unquote(item));
                                break;
                            case "answer":
                                session.Answer(Unquote(rest));
                                break;
                            case "scan":
                                // What is in front of the camera the next time the app scans.
                                session.OnMain(() => ZXing.Net.Mobile.Forms.ScannerSettings.NextResult = Unquote(rest));
                                session.Idle();
                                break;
                            case "photo":
                                Plugin.Media.MediaSettings.PhotoPath = Unquote(rest);
                                break;
                            case "contacts":
                                Plugin.ContactService.ContactServiceSettings.ContactsFile = Unquote(rest);
                                break;
                            case "scroll":
                                session.Scroll(Unquote(rest));
                                break;
                            case "back":
                                session.Back();
                                break;
                            case "menu":
                                session.OpenMenu();
                                break;
                            case "show":
                                session.Idle();
                                break;
                            case "quit":
                                return 0;
                            default:
                                Console.WriteLine(Help);
                                continue;
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("[erro] " + e.Message);
                    }

                    Console.WriteLine(session.Render());
                }
            }

            return 0;
        }

        // The first word, or the text between the first pair of quotes; the rest follows.
        private static string FirstWord(string line, out string rest)
        {
            line = line.Trim();
            int end;
            string word;
            if (line.StartsWith("\"") && (end = line.IndexOf('"', 1)) > 0)
            {
                word = line.Substring(1, end - 1);
                rest = line.Substring(end + 1).Trim();
                return word;
            }

            end = line.IndexOf(' ');
            if (end < 0)
            {
                rest = "";
                return line;
            }

            rest = line.Substring(end + 1).Trim();
            return line.Substring(0, end);
        }

        private static string Unquote(string text)
        {
            return text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\"") ? text.Substring(1, text.Length - 2) : text;
        }
    }
}
