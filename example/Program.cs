/*
 * Drives the plugin with scripted cashier actions against an in-memory iikoFront. Main passes the
 * settings folder to the plugin through an environment variable, registers four payment types and
 * creates the plugin inside a using block. It then runs one loop round per input line: the command
 * word picks an InMemoryFront call, errors are printed instead of ending the run, and after a
 * short pause the current order and any new log lines, messages and popups are printed. Two pieces
 * of state carry across rounds, the count of log lines already printed and, in Printed, the last
 * lines shown per order, so each round prints only what changed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Plugin.PelnoLor.App;
using Resto.Front.Api.InMemory;

namespace Example
{
    /// <summary>
    /// Does iikoFront's part: builds the in-memory iikoFront, starts the plugin through its entry class, then takes one
    /// cashier action a line from standard input, fires the matching notifications and prints what the plugin did.
    /// Usage: Example [SETTINGS_FOLDER] (default: example/config).
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Printed for any unknown command word, and that round then skips the pause and all
        /// printing.
        /// </summary>
        private const string Help = @"actions:
  order NAME:PRICE[xAMOUNT] ...    new order with items (it becomes the current one)
  delivery PHONE NAME:PRICE ...    new delivery order for the client with that phone
  use NUMBER                       make order NUMBER the current one
  edit                             open the current order on the order edit screen
  scan BARCODE                     scan a barcode while editing the current order
  button CAPTION                   press the plugin's button on the order edit screen
  menu CAPTION                     press the plugin's button in the plugins menu
  pay                              go to the payment screen with the current order
  close [cash|quickpay]            pay the rest of the current order and close it
  storno                           storno the current order
  shift open|close                 open or close the cashier's shift
  wait SECONDS                     let the plugin work
  show                             print the current order
  quit";

        public static int Main(string[] args)
        {
            // A relative path is resolved against the working directory, so the default only works
            // when run from the folder that holds example.
            var settings = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine("example", "config"));
            // Set before the plugin is created below.
            Environment.SetEnvironmentVariable(PelnoLorPlugin.ConfigFolderVariable, settings);
            // Makes the 0.## formats in Print write a dot on this thread; threads started
            // elsewhere do not inherit this culture.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            var front = new InMemoryFront().Install();
            var cash = front.AddPaymentType("Cash");
            // Only cash and quickPay are kept, for the close command; the other two types are just
            // registered.
            var quickPay = front.AddPaymentType("ZallaTix", "YandexQuickPay");
            front.AddPaymentType("PelnoLor discount", "PelnoLorDiscount");
            front.AddPaymentType("PelnoLor points", "PelnoLor");
            // How many front log lines have been echoed so far; PrintLog takes it and returns the
            // new count.
            var printed = 0;

            // The plugin is disposed when the loop ends. On quit, the return leaves the block, so
            // disposal still runs but the final PrintLog below is skipped.
            using (new PelnoLorPlugin())
            {
                Console.WriteLine($"iikoFront started with the PelnoLor plugin, settings from {settings}");
                Order current = null;
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    // Empty entries are dropped, so repeated spaces are harmless, but an item name
                    // cannot hold a space: "Big tea:5" becomes the two items "Big" and "tea:5".
                    var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // Blank lines and lines starting with # are skipped without an echo, so
                    // scripts can carry comments.
                    if (words.Length == 0 || words[0].StartsWith("#"))
                        continue;
                    Console.WriteLine($"> {line.Trim()}");
                    // A missing word (IndexOutOfRangeException), a bad number or a failing front
                    // call is reported here, and the round still pauses and prints.
                    try
                    {
                        switch (words[0])
                        {
                            case "order":
                                // Each new order replaces the current one; earlier orders can be
                                // picked again with use.
                                current = front.AddOrder(words.Skip(1).Select(ParseItem).ToArray());
                                break;
                            case "delivery":
                                var client = new Client();
                                client.Phones.Add(new Phone { Value = words[1] });
                                current = front.AddDeliveryOrder(client, words.Skip(2).Select(ParseItem).ToArray());
                                break;
                            case "use":
                                // Single throws when no order, or more than one, has that number;
                                // current then keeps its old value.
                                current = front.Orders.Single(o => o.Number == int.Parse(words[1]));
                                break;
                            case "edit":
                                front.OpenOrderEditScreen(current);
                                break;
                            case "scan":
                                Console.WriteLine(front.ScanBarcode(words[1], current) ? "  the plugin took the barcode" : "  the barcode went to iikoFront");
                                break;
                            case "button":
                                // The caption is rejoined with single spaces, since the split
                                // collapsed any longer runs.
                                front.PressOrderEditButton(string.Join(" ", words.Skip(1)), current);
                                break;
                            case "menu":
                                front.PressPluginMenuButton(string.Join(" ", words.Skip(1)));
                                break;
                            case "pay":
                                front.GoToPaymentScreen(current);
                                break;
                            case "close":
                                // Any word other than quickpay, a typo included, pays by cash.
                                front.CloseOrder(current, words.Length > 1 && words[1] == "quickpay" ? quickPay : cash);
                                break;
                            case "storno":
                                front.StornoOrder(current);
                                break;
                            case "shift":
                                // Any word other than open closes the shift.
                                if (words[1] == "open")
                                    front.OpenShift(front.Cashier);
                                else
                                    front.CloseShift(front.Cashier);
                                break;
                            case "wait":
                                // Fractions are allowed, e.g. "wait 0.5" sleeps 500 ms.
                                Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1], CultureInfo.InvariantCulture)));
                                break;
                            case "show":
                                // Does nothing itself; the printing after the switch runs as for
                                // every command. Because Print shows only changes, it may print no
                                // more than the header.
                                break;
                            case "quit":
                                return 0;
                            default:
                                Console.WriteLine(Help);
                                continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"  iikoFront: {ex.GetType().Name}: {ex.Message}");
                    }

                    // A fixed pause before printing, so changes that land shortly after the
                    // command returns show in this round rather than the next.
                    Thread.Sleep(300);
                    if (current != null)
                        Print(current);
                    printed = PrintLog(front, printed);
                }
            }

            // Reached only at end of input; it prints what was logged and shown while the plugin
            // was disposed.
            PrintLog(front, printed);
            return 0;
        }

        /// <summary>
        /// Splits at the last colon, so names may hold colons. "Tea:2.5x3" gives Tea, price 2.5,
        /// amount 3; "A:B:4" gives A:B, price 4, amount 1. Without a colon the whole text is parsed
        /// as a price and throws FormatException.
        /// </summary>
        private static (string Name, decimal Price, decimal Amount) ParseItem(string text)
        {
            var colon = text.LastIndexOf(':');
            var parts = text.Substring(colon + 1).Split('x');
            return (text.Substring(0, colon), decimal.Parse(parts[0], CultureInfo.InvariantCulture),
                parts.Length > 1 ? decimal.Parse(parts[1], CultureInfo.InvariantCulture) : 1);
        }

        /// <summary>
        /// The lines last shown for each order id, kept for the whole run.
        /// </summary>
        private static readonly Dictionary<Guid, HashSet<string>> Printed = new Dictionary<Guid, HashSet<string>>();

        /// <summary>Prints what changed in the order since it was last printed: its items, payments and the plugin's data.</summary>
        private static void Print(Order order)
        {
            // Printed every round, even when nothing in the order changed.
            Console.WriteLine($"  order #{order.Number} {order.Status}, {order.ResultSum:0.##}");
            var lines = order.Items.Select(item => $"{item.Name} {item.Amount:0.##} x {item.Price:0.##}{(item.Comment == null ? "" : $" // {item.Comment.Comment}")}")
                .Concat(order.PaymentItems.Select(payment => $"paid {payment.Sum:0.##} by {payment.Type.Name} ({payment.Status})"))
                .Concat(order.ExternalData.Select(data => $"{data.Key} = {data.Value}")).ToList();
            // The first print of an order compares against an empty set, so all its lines are
            // shown.
            var last = Printed.TryGetValue(order.Id, out var printed) ? printed : new HashSet<string>();
            // Lines are compared by text, so a second item identical to one already shown prints
            // nothing.
            foreach (var line in lines.Where(line => !last.Contains(line)))
                Console.WriteLine($"    {line}");
            // A changed line shows as one gone and one new line, e.g. an amount going from 1 to 2.
            foreach (var line in last.Where(line => !lines.Contains(line)))
                Console.WriteLine($"    (gone) {line}");
            Printed[order.Id] = new HashSet<string>(lines);
        }

        /// <summary>
        /// Echoes only the log lines past the count it is given and returns the new count. Messages
        /// and popups are cleared once printed, so each shows once.
        /// </summary>
        private static int PrintLog(InMemoryFront front, int printed)
        {
            // A snapshot, so the returned count matches exactly the lines walked here.
            var lines = front.Log.Lines.ToList();
            foreach (var line in lines.Skip(printed))
                Console.WriteLine($"  log: {line}");
            foreach (var message in front.Messages.ToList())
                Console.WriteLine($"  message: {message}");
            front.Messages.Clear();
            foreach (var popup in front.ViewManager.Shown.ToList())
                Console.WriteLine($"  popup: {popup}");
            front.ViewManager.Shown.Clear();
            return lines.Count;
        }
    }
}
