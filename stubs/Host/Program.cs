// Stand-in for the phone (the Android head and the device): reads the user's commands from stdin,
// one a line, and prints what the app did and the screen after each; "quit" or the end stops it.
using IxnoVik.Host;

var screen = Console.Out;
var phone = new Phone();
try
{
    phone.Start();
    screen.Write(phone.Output() + phone.Screen());
}
catch (Exception e)
{
    screen.Write(phone.Output() + $"[crash] {e}\n");
    return;
}

for (string line; (line = Console.ReadLine()?.Trim()) != null && line != "quit"; )
{
    if (line.Length == 0) continue;
    screen.WriteLine($"\n> {line}");
    try { screen.Write(phone.Do(line)); }
    catch (Exception e) { screen.WriteLine($"[crash] {e}"); }
}
