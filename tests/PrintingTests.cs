using System;
using System.Drawing.Printing;
using System.Linq;
using Castle.Windsor;
using EVTADOR.VIRTUi;
using EVTADOR.VIRTUi.Settings;
using Xunit;
using static Tests.VirtuiTestSupport;

namespace Tests
{
	// Weigh tickets through CustomPrintDocument and WindowsPrinterController. Mono prints (even a preview)
	// only while CUPS lists a printer: stubs/printer/setup-ticket-printer.sh adds one.
	public class PrintingTests
	{
		private static int PreviewPages(string ticket)
		{
			using (CustomPrintDocument document = new CustomPrintDocument())
			{
				PreviewPrintController preview = new PreviewPrintController();
				document.PrintController = preview;
				document.PrintData = ticket;
				// A document that never ends is stopped, to fail rather than hang.
				int pages = 0;
				document.PrintPage += (sender, e) => e.Cancel = ++pages > 100;
				document.Print();
				return preview.GetPreviewPageInfo().Length;
			}
		}

		[Fact]
		public void TicketLinesBreakIntoPages()
		{
			string[] lines = Enumerable.Range(1, 200).Select(i => "Line " + i).ToArray();
			int pages = PreviewPages(string.Join("\n", lines));

			Assert.Equal(1, PreviewPages("Ticket 17\nGross 12.50 lb"));
			Assert.True(pages > 1, "a long ticket takes more than one page");
			// "\r\n" is one line break, as "\n" and "\r" are
			Assert.Equal(pages, PreviewPages(string.Join("\r\n", lines)));
			Assert.Equal(pages, PreviewPages(string.Join("\r", lines)));
			// A line longer than a page runs on over the next pages.
			int longLinePages = PreviewPages(string.Join(" ", Enumerable.Repeat(string.Join(" ", lines), 6)));
			Assert.InRange(longLinePages, 2, 100);
		}

		[Fact]
		public void PrinterNotInstalledIsRefusedByName()
		{
			using (IWindsorContainer container = CreateContainer())
			{
				container.Resolve<ISettingsManager>().CommunicationsSettings.PrinterName = "NoSuchPrinter";
				IWindowsPrinterController printer = container.Resolve<IWindowsPrinterController>();

				Exception refusal = Assert.Throws<InvalidOperationException>(() => printer.PrintTicket("Ticket 17"));
				Assert.Contains("NoSuchPrinter", refusal.Message);
			}
		}
	}
}
