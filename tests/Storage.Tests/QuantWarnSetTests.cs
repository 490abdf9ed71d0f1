using System;
using System.IO;
using GALMEZA.Service.QuantModel;
using GALMEZA.Service.Storage.Quant;
using Xunit;

namespace Storage.Tests
{
    public class QuantWarnSetTests
    {
        [Fact]
        public void AhMonitorSettingsAreReadBackByTheNextDialogWhereverTheProgramStarted()
        {
            TempAppData.Use();
            string startFolder = Environment.CurrentDirectory;
            string otherFolder = Path.Combine(Path.GetTempPath(), "vt-start-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(otherFolder);
            try
            {
                // the settings dialog of one run saves them
                var saved = new QuantFrmSetService();
                saved.InitData("88001234");
                saved.AddOrUpdateQuantWarnSet(new QuantWarnSet { quantType = QuantType.AhSpeedUp, isShowQuantWarn = true, startShowQuantWarnMin = 25, showQuantFrmPeriodMin = 7 });

                // the dialog opens again in a run started from another folder
                Environment.CurrentDirectory = otherFolder;
                var read = new QuantFrmSetService();
                read.InitData("88001234");
                read.InitData("88001234");

                Assert.True(read.GetQuantWarnSetByQuantType(QuantType.AhSpeedUp, out QuantWarnSet set));
                Assert.True(set.isShowQuantWarn);
                Assert.Equal(25, set.startShowQuantWarnMin);
                Assert.Equal(7, set.showQuantFrmPeriodMin);
            }
            finally
            {
                Environment.CurrentDirectory = startFolder;
            }
        }
    }
}
