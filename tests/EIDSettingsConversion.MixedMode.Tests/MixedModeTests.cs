using System.Collections.Generic;
using System.Linq;
using AppEditor;
using EIDSettingsConversion.Extensions;
using Xunit;

namespace EIDSettingsConversion.Tests
{
    public class MixedModeTests
    {
        /// <summary>
        /// These are full setting paths, used both as the source names and as the target keys,
        /// because the tests expect these conversions to change only the value and keep the name.
        /// </summary>
        private const string Misfire = "Configuration.Misfire Test Mode.MisfireTestModeApplyToControlInterfaceSelect";
        private const string SkipFire = "Configuration.Skip Fire.SkipFireApplyToInterfaceSelect";
        private const string Key1 = "Configuration.Encoder.Patterns.CAT7E5324TR.CAT7E5324TR_Key_1_Values";

        // the settings that every 009_328 and 010_358 conversion reads: slot 1 is CD-Like with a CATCoilLE coil
        private static readonly string[] Required = new[] { "Configuration.Global.gRemoteTDCOffsetControl = SourceSpecific" }
            .Concat(Enumerable.Range(1, 4).SelectMany(n => new[]
            {
                $"Configuration.Profile Management.Slot{n:00}.Slot{n:00}Shape = {(n == 1 ? "CD-Like" : "Standard")}",
                $"Configuration.Profile Management.Slot{n:00}.Slot{n:00}CoilType = {(n == 1 ? "CATCoilLE" : "LECMCoil")}",
            }))
            .ToArray();

        // the settings that every 011_482 conversion reads
        private static readonly string[] CoilTypes = Required.Where(s => s.Contains("CoilType")).ToArray();

        /// <summary>
        /// Unlike the stub Program, this calls Convert without first asking CanConvertFrom. For
        /// example, revision "009_328" gives the specification
        /// "EidMixedMode_2Stack_2Stroke_009_328". The tuple holds the stub's own TargetSettings
        /// dictionary and Messages list, so values read as text in the "[a, b]" form that the stub
        /// writes.
        /// </summary>
        private static (Dictionary<string, string> Target, List<string> Messages) Convert(string revision, params string[] lines)
        {
            var settingsAccess = new SettingsAccess(new[] { "EidMixedMode_2Stack_2Stroke_" + revision }.Concat(lines));
            var userMessages = new UserMessages();
            new MixedMode().Convert(settingsAccess.Specification, settingsAccess, userMessages);
            return (settingsAccess.TargetSettings, userMessages.Messages);
        }

        [Fact]
        public void CanConvertFrom_AcceptsTheThreeSourceRevisionsOnly()
        {
            // The library's own target revision, 013_526, is not accepted as a source, and null or
            // empty input gives false rather than an exception.
            var library = new MixedMode();
            Assert.Equal("EidMixedMode_2Stack_2Stroke_013_526", library.Specification);
            Assert.True(library.CanConvertFrom("EidMixedMode_2Stack_2Stroke_009_328"));
            Assert.True(library.CanConvertFrom("EidMixedMode_2Stack_2Stroke_010_358"));
            Assert.True(library.CanConvertFrom("EidMixedMode_2Stack_2Stroke_011_482"));
            Assert.False(library.CanConvertFrom(library.Specification));
            Assert.False(library.CanConvertFrom(null));
            Assert.False(library.CanConvertFrom(""));
        }

        [Fact]
        public void Convert_009_328()
        {
            // Alongside path renames, enumeration text is rewritten: "SourceSpecific" becomes
            // "Source Specific" and "CD-Like" becomes "CDLike". The two arrays keep their values
            // and move under "Control.Local Interface".
            var (target, messages) = Convert("009_328", Required.Concat(new[]
            {
                "Configuration.Current Drive Management.CustomIgnition.Segment3.CustomIgnition_Segment3_Ihysteresis = 0.2",
                "Control.Cylinders.Global.LocalGlobalTimingTbl = [2, 4, 6]",
                "Control.Cylinders.Global.LocalGlobalTimingIdxArr = [0, 500, 1000]",
            }).ToArray());

            Assert.Equal("Source Specific", target["Configuration.Encoder.Global.gEncoderTDCOffsetControl"]);
            Assert.Equal("CDLike", target["Configuration.Profile Management.Slot01.Slot01LECMCoilShape"]);
            Assert.Equal("Standard", target["Configuration.Profile Management.Slot02.Slot02LECMCoilShape"]);
            Assert.Equal("0.2", target["Configuration.Current Drive Management.Custom1.Segment3.Custom1_Segment3_CurrentHysteresis"]);
            Assert.Equal("[2, 4, 6]", target["Control.Local Interface.LocalGlobalTimingTbl"]);
            Assert.Equal("[0, 500, 1000]", target["Control.Local Interface.LocalGlobalTimingIdxArr"]);
            Assert.DoesNotContain(messages, m => m.StartsWith("Error: "));
        }

        [Fact]
        public void Convert_010_358()
        {
            // Slot01 uses CATCoilLE, so it is remapped to CATCoil and logged as Information, while
            // Slot02 keeps LECMCoil. MainSpeed4_Interface is not in the source, yet the target
            // gets "Digital".
            var (target, messages) = Convert("010_358", Required.Append(
                "Configuration.Current Drive Management.CATCoilLE.Segment0.CATCoilLE_Segment0_IDmd = 12.5").ToArray());

            Assert.Equal("CATCoil", target["Configuration.Profile Management.Slot01.Slot01CoilType"]);
            Assert.Equal("LECMCoil", target["Configuration.Profile Management.Slot02.Slot02CoilType"]);
            Assert.Contains("Information: Remapped Configuration.Profile Management.Slot01.Slot01CoilType from CATCoilLE to CATCoil.", messages);
            Assert.Equal("12.5", target["Configuration.Current Drive Management.CATCoil.Segment0.CATCoil_Segment0_CurrentDmd"]);
            Assert.Equal("Digital", target["Configuration.Speeds.MainSpeed4.MainSpeed4_Interface"]);
            Assert.DoesNotContain(messages, m => m.StartsWith("Error: "));
        }

        [Fact]
        public void Convert_011_482()
        {
            // Only the coil types are supplied for this revision. The five-value Key1 comes back
            // with six values and a rising-edge message. DOutStateControlSelect and
            // MainSpeed4_Interface are not written to the target at all, unlike the 009_328 and
            // 010_358 runs.
            var (target, messages) = Convert("011_482", CoilTypes.Concat(new[]
            {
                $"{Key1} = [1.0, 1.3125, 0.5625, 1.4375, 1.0]",
                "Control.DOut.DOutStateControlSelect = FiringStatus",
            }).ToArray());

            Assert.Equal("[0.5, 0.5, 0.8125, 0.8125, 0.8125, 0.5]", target[Key1]);
            Assert.Contains("Information: Remapped CAT7E5324TR pattern for CW Rotation, Rising Edge Sync.", messages);
            Assert.Equal("CATCoil", target["Configuration.Profile Management.Slot01.Slot01CoilType"]);
            Assert.False(target.ContainsKey("Control.DOut.DOutStateControlSelect"));
            Assert.False(target.ContainsKey("Configuration.Speeds.MainSpeed4.MainSpeed4_Interface"));
            Assert.DoesNotContain(messages, m => m.StartsWith("Error: "));
        }

        [Fact]
        public void ToolKitHelpers_NameWithoutPathAndArrayAsDoubles()
        {
            "Configuration.Encoder.CNK_TDCAngles".GetSettingNameWithoutPath(out var name);
            // Here the name keeps only the last segment of the dotted path, a name without dots
            // comes back whole, and an empty string stays empty.
            Assert.Equal("CNK_TDCAngles", name);
            "CNK_TDCAngles".GetSettingNameWithoutPath(out name);
            Assert.Equal("CNK_TDCAngles", name);
            "".GetSettingNameWithoutPath(out name);
            Assert.Equal("", name);

            // "Spec" becomes the specification. The stub splits "[1.0, x]" into the items "1.0"
            // and "x", and because "x" is not a number the helper returns false and gives null,
            // not a partial array.
            var settingsAccess = new SettingsAccess(new[] { "Spec", "Keys = [1.0, x]" });
            Assert.False(settingsAccess.SourceArraySetting("Keys").GetArraySettingAsDoubleArray(out var values));
            Assert.Null(values);
        }

        [Theory]
        [InlineData(Misfire, "All Interfaces", "[1, 1, 1, 1, 1, 1, 1, 1]")]
        [InlineData(Misfire, "Local Interface", "[1, 0, 0, 0, 0, 0, 0, 0]")]
        [InlineData(Misfire, "Remote #01 Interface", "[0, 1, 0, 0, 0, 0, 0, 0]")]
        [InlineData(Misfire, "Remote #02 Interface", "[0, 0, 1, 0, 0, 0, 0, 0]")]
        [InlineData(Misfire, "Remote #01 & #02 Interfaces", "[0, 1, 1, 0, 0, 0, 0, 0]")]
        [InlineData(SkipFire, "Local Interface", "[1, 0, 0, 0, 0, 0, 0, 0]")]
        [InlineData(SkipFire, "Remote #01 Interface", "[0, 1, 0, 0, 0, 0, 0, 0]")]
        [InlineData(SkipFire, "Remote #02 Interface", "[0, 0, 1, 0, 0, 0, 0, 0]")]
        public void InterfaceSelect_BecomesMap(string setting, string value, string map)
        {
            // Each selector value turns into an eight-entry 0/1 array. These rows use slot 0 for
            // Local, slot 1 for Remote #01 and slot 2 for Remote #02, so "Remote #01 & #02
            // Interfaces" sets slots 1 and 2. Only the misfire setting is tested with "All
            // Interfaces".
            var (target, _) = Convert("010_358", Required.Append($"{setting} = {value}").ToArray());

            Assert.Equal(map, target[setting]);
        }

        [Theory]
        [InlineData("Control.DOut.DOutStateControlSelect", "FiringStatus", "Firing Status")]
        [InlineData("Control.DOut.DOutStateControlSelect", "Encoder Error", "Primary Encoder Error")]
        [InlineData("Control.DOut.DOutStateControlSelect", "EncoderFailover", "Encoder Failover")]
        [InlineData("Control.DOut.DOutStateControlSelect", "Off", "Off")]
        [InlineData("Configuration.Faults.Encoder Loss.Action1_Condition_EncoderLoss", "Confirmed", "Active")]
        [InlineData("Configuration.Faults.Encoder Loss.Action1_Condition_EncoderLoss", "PreviouslyActive", "Stored")]
        [InlineData("Configuration.Faults.Encoder Loss.Action1_Condition_EncoderLoss", "Active", null)]
        public void EnumerationValue_IsRenamed(string setting, string value, string expected)
        {
            var (target, _) = Convert("009_328", Required.Append($"{setting} = {value}").ToArray());

            // GetValueOrDefault gives null when the target lacks the setting. So the row "Active"
            // with null expects an Encoder Loss value of "Active" to be left out of the target,
            // while "Confirmed" and "PreviouslyActive" are renamed.
            Assert.Equal(expected, target.GetValueOrDefault(setting));
        }

        [Fact]
        public void CAT7E5324TRKey_AdvancingEdgeGivesFallingEdgeValues()
        {
            // The source pattern here differs from the rising-edge case in Convert_011_482, so
            // Key1 is rewritten to a different six-value array and the message names Falling Edge
            // Sync.
            var (target, messages) = Convert("011_482", CoilTypes
                .Append($"{Key1} = [1.0, 0.6875, 1.8125, 0.75, 1.0]").ToArray());

            Assert.Equal("[0.5, 0.1875, 0.1875, 0.1875, 0.5, 0.5]", target[Key1]);
            Assert.Contains("Information: Remapped CAT7E5324TR pattern for CW Rotation, Falling Edge Sync.", messages);
        }

        [Fact]
        public void CAT7E5324TRKey_OtherKeyWithSelectorWarnsAndStays()
        {
            // A Key1 that matches neither known pattern, with the pattern selector set to
            // CAT7E5324TR, is not written to the target, and a warning asks for manual
            // re-configuration.
            var (target, messages) = Convert("011_482", CoilTypes.Concat(new[]
            {
                $"{Key1} = [1, 2, 3, 4, 5]",
                "Configuration.Encoder.EidGroup.Cam.EidCam_PatternSelector = CAT7E5324TR",
            }).ToArray());

            Assert.False(target.ContainsKey(Key1));
            Assert.Contains("Warning: WARNING.  Failed to remap CAT7E5324TR pattern key.  Manual re-configuration is required.", messages);
        }

        [Fact]
        public void MissingRemappedSetting_WarnsAndTheRestConverts()
        {
            // CNK_NumCylinders is missing, which gives a warning that names both the source path
            // and the target path. CNK_ZeroSpeedTimeout is still moved from Configuration.Encoder
            // to Control.Encoder, and no error is added.
            var (target, messages) = Convert("010_358", Required.Append("Configuration.Encoder.CNK_ZeroSpeedTimeout = 2.5").ToArray());

            Assert.Contains("Warning: Cannot remap 'Configuration.Encoder.CNK_NumCylinders' to 'Control.Encoder.CNK_NumCylinders' because 'Configuration.Encoder.CNK_NumCylinders' was not found in the source settings file.", messages);
            Assert.Equal("2.5", target["Control.Encoder.CNK_ZeroSpeedTimeout"]);
            Assert.DoesNotContain(messages, m => m.StartsWith("Error: "));
        }

        [Fact]
        public void MissingNeededSetting_GivesOneFatalError()
        {
            // Skip(1) removes gRemoteTDCOffsetControl, the first line of Required. Assert.Single
            // with a predicate requires exactly one "Error: " message, while other messages may
            // still appear.
            var (_, messages) = Convert("010_358", Required.Skip(1).ToArray());

            Assert.StartsWith("Error: FATAL ERROR: ", Assert.Single(messages, m => m.StartsWith("Error: ")));
        }
    }
}
