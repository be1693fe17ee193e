using System;
using System.Globalization;
using System.Threading;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Data.Formatting;
using JalvaDor.Contracts.Shell;
using JalvaDor.Core;
using Xunit;

namespace JalvaDor.Tests
{
    // The shell's rules that load without WPF: the data formatting it shows (sizes, speeds, times, shortened paths,
    // JSON) and the list of background operations it offers to cancel on exit.
    public sealed class ShellTests : IDisposable
    {
        readonly ChassisService chassis = TestHost.Compose();
        readonly IComponentCompositionService composition;
        readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture;

        public ShellTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            composition = chassis.ComponentCompositionService;
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = culture;
            chassis.Dispose();
        }

        [Fact]
        public void DataFormattingShowsSizesSpeedsTimesAndShortensPathsInTheMiddle()
        {
            var formatting = composition.Resolve<IDataFormattingService>();

            Assert.Equal("1.50 KB", formatting.GetDataSizeString(1536));
            Assert.Equal("2.00 MB/s", formatting.GetDataTransferSpeedString(2 * 1024 * 1024));
            Assert.Equal("1 h 05 min", formatting.GetTimeRemainingString(TimeSpan.FromMinutes(65)));
            Assert.Equal("3 min 20 s", formatting.GetTimeRemainingString(TimeSpan.FromSeconds(200)));
            Assert.Equal("1 s", formatting.GetTimeRemainingString(TimeSpan.FromMilliseconds(300)));

            const string path = @"C:\Users\someone\Documents\report.txt";
            Assert.Equal(path, formatting.ShortenPathString(path, path.Length));
            Assert.Equal(@"C:\...\report.txt", formatting.ShortenPathString(path, 17));
            Assert.Equal(@"C:\....txt", formatting.ShortenPathString(path, 10));
            Assert.Equal("...txt", formatting.ShortenPathString(path, 6));
            Assert.Equal("..", formatting.ShortenPathString(path, 2));
            Assert.Equal("", formatting.ShortenPathString(path, 0));
        }

        [Fact]
        public void JsonIsIndentedByNestingWithStringsLeftAsTheyAre()
        {
            var formatting = composition.Resolve<IDataFormattingService>();

            string json = formatting.GetFormattedJson("{\"a\":[1,2],\"b\":{\"c\":\"x, {y}: \\\"z\\\"\"},\"e\":[]}");

            Assert.Equal(string.Join(Environment.NewLine,
                "{",
                "  \"a\": [",
                "    1,",
                "    2",
                "  ],",
                "  \"b\": {",
                "    \"c\": \"x, {y}: \\\"z\\\"\"",
                "  },",
                "  \"e\": []",
                "}"), json);
        }

        [Fact]
        public void BackgroundOperationsAreListedOnceWhileRegistered()
        {
            var service = composition.Resolve<IBackgroundOperationsService>();
            var operation = new Operation();

            service.RegisterOperation(operation);
            service.RegisterOperation(operation);
            Assert.Equal(new IBackgroundOperation[] { operation }, service.Operations);

            service.UnregisterOperation(operation);
            Assert.Empty(service.Operations);
        }

        sealed class Operation : IBackgroundOperation
        {
            public bool IsRunning => true;
            public void Cancel() { }
        }
    }
}
