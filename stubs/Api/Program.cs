// Stand-in for the bank's REST API: runs it alone until stopped.
// dotnet run --project stubs/Api -- --urls http://127.0.0.1:5080
namespace PRIBETRO.Stubs.Api
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var urls = "http://127.0.0.1:5080";
            var at = Array.IndexOf(args, "--urls");
            if (at >= 0 && at + 1 < args.Length)
                urls = args[at + 1];

            var app = ApiServer.Start(urls);
            Console.WriteLine($"API de teste do banco ouvindo em {ApiServer.AddressOf(app)} (Ctrl+C para sair)");
            app.WaitForShutdown();
        }
    }
}
