using System;
using RalviDor;
using Xunit;

namespace RalviDor.Tests
{
    // The strings the end-of-letter bridge exchanges with the host.
    public class OptionsEOLMenuTests
    {
        [Fact]
        public void SaveDictationSendsTheTaggedFields()
        {
            var infos = new GridViewHelper.DictationInfos
            {
                AuthorName = "Meier",
                Length = "01:30",
                File = "Akte 1",
                Typist = "Anna",
                DictationID = "x7",
                ScheduleTime = new DateTime(2026, 3, 1),
                CreateDate = new DateTime(2020, 5, 6, 7, 8, 9)
            };

            Assert.Equal("1#!#2$wav@@3$Meier@@4$01-03-2026@@5$@@6$01$30@@7$06-05-2020 07:08:09@@8$Akte 1@@16$Anna@@91$x7@@.wav",
                EOLMenuHelper.DictationInfoString(infos, true));
        }

        [Fact]
        public void ParametersNeedTheSeparatorAndTheLastNameWins()
        {
            var parameters = EOLMenuHelper.SplitParameters("datei@!@C:\\d\\a.wav@#@Akte@!@K1@#@isPlayer@!@1@#@kaputt@#@akte@!@K2@#@");

            Assert.Equal(3, parameters.Count);
            Assert.Equal("C:\\d\\a.wav", parameters["datei"]);
            Assert.Equal("K2", parameters["akte"]);
            Assert.Equal("1", parameters["isplayer"]);
            Assert.Empty(EOLMenuHelper.SplitParameters("akte@!@K1"));
        }
    }
}
