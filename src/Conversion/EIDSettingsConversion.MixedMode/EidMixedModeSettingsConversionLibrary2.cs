/*
 * Converts settings saved under one of three older EidMixedMode 2Stack two-stroke specifications
 * into the layout of a newer one, by reading named source settings through ISettingsAccess2 and
 * writing renamed or re-encoded target settings. CanConvertFrom names the accepted source
 * specifications, and Convert chooses one of three remapping sequences by matching the exact
 * specification string. Each step is a private method that reads settings only from the source
 * side, writes target settings, and reports what it did through IUserMessages as information or
 * warning text. Setting names are built from string templates, so a name absent from the source
 * set is either skipped silently, warned about, or passed to the accessor unchecked, depending on
 * the step. An exception thrown by any step is caught once in Convert, ends the run and becomes a
 * single error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obtanix.SettingsConversion;
using EIDSettingsConversion.Extensions;
using EIDSettingsConversion.Enums;

namespace EIDSettingsConversion
{

  /// <summary>
  /// Holds no instance fields, only constants, so every method works solely on the accessor and
  /// message sink passed in. Specification, CanConvertFrom and Convert are virtual, so a derived
  /// class can replace the produced name, the accepted sources or the whole sequence.
  /// </summary>
  public class MixedMode : ISettingsConversionLibrary2
  {
    /// <summary>
    /// The major version is formatted with D3 everywhere it is used, so 9 appears as "009" and the
    /// first accepted source name is "EidMixedMode_2Stack_2Stroke_009_328".
    /// </summary>
    private const int REVNEW_MAJOR_VERSION = 9; 
    private const int REVNEW_BUILD_NUMBER = 328;
    /// <summary>
    /// Second accepted source, formatted as "EidMixedMode_2Stack_2Stroke_010_358".
    /// </summary>
    private const int REVA_MAJOR_VERSION = 10; 
    private const int REVA_BUILD_NUMBER = 358;
    /// <summary>
    /// Third accepted source, formatted as "EidMixedMode_2Stack_2Stroke_011_482"; Convert does not
    /// test for it by name but reaches it through its final else.
    /// </summary>
    private const int REVB_MAJOR_VERSION = 11; 
    private const int REVB_BUILD_NUMBER = 482;
    /// <summary>
    /// Version of the produced specification, which formats as
    /// "EidMixedMode_2Stack_2Stroke_013_526".
    /// </summary>
    private const int NEXT_REV_MAJOR_VERSION = 13; 
    private const int NEXT_REV_BUILD_NUMBER = 526;
    /// <summary>
    /// HW_CONFIG and STROKE appear in every specification template, so changing either changes the
    /// produced name and all three accepted source names together.
    /// </summary>
    private const string HW_CONFIG = "2Stack";
    private const int STROKE = 2;

    /// <summary>
    /// Built from the same template as the source names, so only the major version and build number
    /// differ between what this library accepts and what it produces.
    /// </summary>
    public virtual string Specification => $"EidMixedMode_{HW_CONFIG}_{STROKE}Stroke_{NEXT_REV_MAJOR_VERSION:D3}_{NEXT_REV_BUILD_NUMBER}";


    /// <summary>
    /// Returns true only for a non-empty string exactly equal to one of the three source names;
    /// string == is ordinal and case-sensitive, so a lowercase variant or trailing whitespace is
    /// rejected, and null or empty returns false. The produced specification itself is not
    /// accepted.
    /// </summary>
    public virtual bool CanConvertFrom(string sidSpecification)
    {
      return !string.IsNullOrEmpty(sidSpecification) &&
        (sidSpecification == $"EidMixedMode_{HW_CONFIG}_{STROKE}Stroke_{REVNEW_MAJOR_VERSION:D3}_{REVNEW_BUILD_NUMBER}" ||
        sidSpecification == $"EidMixedMode_{HW_CONFIG}_{STROKE}Stroke_{REVA_MAJOR_VERSION:D3}_{REVA_BUILD_NUMBER}" ||
        sidSpecification == $"EidMixedMode_{HW_CONFIG}_{STROKE}Stroke_{REVB_MAJOR_VERSION:D3}_{REVB_BUILD_NUMBER}");
    }

    /// <summary>
    /// Does not call CanConvertFrom: it tests for RevNew, then RevA, and sends every other string,
    /// including null or an unrecognised specification, down the RevB path.
    /// </summary>
    public virtual void Convert(string sidSpecification, ISettingsAccess2 settingsAccess, IUserMessages userMessages)
    {

      // All steps share one try, so an exception in any step skips every later step of that
      // branch; target settings already written by earlier steps are not undone here, and the
      // exception is not rethrown to the caller.
      try
      {
        // Uses the same templates as CanConvertFrom, so changing a version constant changes both
        // the accepted name and the branch it selects.
        var isRevNew = (sidSpecification == $"EidMixedMode_{HW_CONFIG}_{STROKE}Stroke_{REVNEW_MAJOR_VERSION:D3}_{REVNEW_BUILD_NUMBER}");
        var isRevA = (sidSpecification == $"EidMixedMode_{HW_CONFIG}_{STROKE}Stroke_{REVA_MAJOR_VERSION:D3}_{REVA_BUILD_NUMBER}");

        // RevNew and RevA run the same six steps and differ only in their general and
        // current-drive methods; RevB runs three steps, none of which touches misfire, DOut,
        // forced or fault-condition settings.
        if (isRevNew)
        {

          GeneralSettingRemappingRevNew(settingsAccess, userMessages);
          CurrentDriveManagementRemappingRevNew(settingsAccess, userMessages);
          MisfireAndSkipfireInterfaceRemapping(settingsAccess, userMessages);
          DOutRemapping(settingsAccess, userMessages);
          ForceSettings(settingsAccess, userMessages);
          FaultConditionRemapping(settingsAccess, userMessages);
        }
        else if (isRevA)
        {
          GeneralSettingRemappingRevA(settingsAccess, userMessages);
          CurrentDriveManagementRemappingRevA(settingsAccess, userMessages);
          MisfireAndSkipfireInterfaceRemapping(settingsAccess, userMessages);
          DOutRemapping(settingsAccess, userMessages);
          ForceSettings(settingsAccess, userMessages);
          FaultConditionRemapping(settingsAccess, userMessages);
        }
        else
        {
          // Reached for RevB and for any other specification string not matched above.
          GeneralSettingRemappingRevB(settingsAccess, userMessages);
          CurrentDriveManagementRemappingRevB(settingsAccess, userMessages);
          RemapCAT7E5324TREncoderWheelKey(settingsAccess, userMessages);
        }

      }
      catch (Exception ex)
      {
        // Only the exception message is kept, prefixed with "FATAL ERROR:"; the stack trace and
        // any inner exception are not reported.
        userMessages.AddError($"FATAL ERROR: {ex.Message}");
      }
    }

    /// <summary>
    /// Writes three fixed conversions first: the global TDC offset control, then coil shape and
    /// coil type for slots 01 to 04. It then walks toRemap, copying each listed source setting to
    /// its target name according to its parameter type. The fixed conversions read their sources
    /// without a presence check, whereas each table entry is checked against SourceSettingNames
    /// first and produces a warning when absent.
    /// </summary>
    private void GeneralSettingRemappingRevNew(ISettingsAccess2 settingsAccess, IUserMessages userMessages)
    {
      IBasicSetting1 bs;
      // Buffers reused for every Array and LookupTable entry; each is cleared before it is filled,
      // so a write receives only the current entry's values rather than an accumulation.
      var valuesArr = new List<IConvertible>();
      var indexArr = new List<IConvertible>();
      // Holds the source index-array name first and is then reassigned to the target index-array
      // name within the same entry.
      string tempIdxName = null;
      // Maps an index-array name to its values, the shape AddTargetLookupTableSetting takes for a
      // table's indexes; it holds exactly one entry per table written here.
      var liIndexArrays = new Dictionary<string, IEnumerable<IConvertible>>();

      // Remap settings.  They might be the same in name, def, value.
      //  SourceSettingName, TargetSettingName, ParameterType
      Tuple<string, string, ParameterTypeEnum>[] toRemap = new[]
      {
        new Tuple<string, string, ParameterTypeEnum> ("Configuration.Encoder.CNK_NumCylinders", "Control.Encoder.CNK_NumCylinders", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.CNK_TDCAngles", "Control.Encoder.CNK_TDCAngles", ParameterTypeEnum.Array),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.CNK_ZeroSpeedTimeout", "Control.Encoder.CNK_ZeroSpeedTimeout", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.CNK_ZeroSpeedTimeout", "Configuration.Encoder.MainGroup.Crank.MainCrank_ZeroSpeedTimeout", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.CNK_ZeroSpeedTimeout", "Configuration.Encoder.MainGroup.Cam.MainCam_ZeroSpeedTimeout", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.CNK_ZeroSpeedTimeout", "Configuration.Encoder.MainGroup.Sync.MainSync_ZeroSpeedTimeout", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.CNK_ZeroSpeedTimeout", "Configuration.Encoder.EidGroup.Crank.EidCrank_ZeroSpeedTimeout", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.CNK_ZeroSpeedTimeout", "Configuration.Encoder.EidGroup.Cam.EidCam_ZeroSpeedTimeout", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.AlternateToPrimaryFailoverBehavior", "Configuration.Encoder.Global.AlternateToPrimaryFailoverBehavior", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.EnablePrimaryVersusAlternateLossDetection", "Configuration.Encoder.Global.EnablePrimaryVersusAlternateLossDetection", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.PrimaryCanAssertEncoderShutdown", "Configuration.Encoder.Global.PrimaryCanAssertEncoderShutdown", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Control.Encoder.EncoderAlternateSource", "Control.Encoder.AlternateEncoderSource", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Control.Encoder.EncoderPrimarySource", "Control.Encoder.PrimaryEncoderSource", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Control.Encoder.EncoderStateNumberOfSuccessfulRevolutions", "Inputs.Encoder.Global.EncoderStateNumberOfSuccessfulRevolutions", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.AuxGroup.Sync Slip.AuxCrankRequestedAdvance", "Configuration.Encoder.AuxGroup.Sync Slip.Crank.AuxCrankRequestedAdvance", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.AuxGroup.Sync Slip.AuxCrankRequestedRetard", "Configuration.Encoder.AuxGroup.Sync Slip.Crank.AuxCrankRequestedRetard", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.EidGroup.Sync Slip.EidCrankRequestedAdvance", "Configuration.Encoder.EidGroup.Sync Slip.Crank.EidCrankRequestedAdvance", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.EidGroup.Sync Slip.EidCrankRequestedRetard", "Configuration.Encoder.EidGroup.Sync Slip.Crank.EidCrankRequestedRetard", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.MainGroup.Sync Slip.MainCrankRequestedAdvance", "Configuration.Encoder.MainGroup.Sync Slip.Crank.MainCrankRequestedAdvance", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.MainGroup.Sync Slip.MainCrankRequestedRetard", "Configuration.Encoder.MainGroup.Sync Slip.Crank.MainCrankRequestedRetard", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.gErrorCountToStateContinuousLevel", "Configuration.Encoder.Global.gEncoderErrorCountToStateContinuousLevel", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.gErrorCountToStateIncrementBy", "Configuration.Encoder.Global.gEncoderErrorCountToStateIncrementBy", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.gErrorCountToStateIntermittentLevel", "Configuration.Encoder.Global.gEncoderErrorCountToStateIntermittentLevel", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Control.Cylinders.Global.LocalGlobalTimingTbl", "Control.Local Interface.LocalGlobalTimingTbl", ParameterTypeEnum.LookupTable),
      };

      // The value is compared through ToString, so the enumeration text "SourceSpecific" becomes
      // "Source Specific" with a space, while any other value is written as the original object,
      // not as its text.
      bs = settingsAccess.SourceBasicSetting("Configuration.Global.gRemoteTDCOffsetControl");
      if (bs.Value.ToString() == "SourceSpecific")
      {
        settingsAccess.AddTargetBasicSetting("Configuration.Encoder.Global.gEncoderTDCOffsetControl", "Source Specific");
      }
      else
      {
        settingsAccess.AddTargetBasicSetting("Configuration.Encoder.Global.gEncoderTDCOffsetControl", bs.Value);
      }

      // The format num:00 pads to two digits, so the loop touches Slot01 to Slot04; for num = 3 it
      // reads "Configuration.Profile Management.Slot03.Slot03Shape" and writes
      // "Configuration.Profile Management.Slot03.Slot03LECMCoilShape", a target with a different
      // leaf name from its source.
      for (int num = 1; num <= 4; num++)
      {
        bs = settingsAccess.SourceBasicSetting($"Configuration.Profile Management.Slot{num:00}.Slot{num:00}Shape");
        // Only the exact text "CD-Like" is rewritten, to "CDLike"; every other shape is copied
        // unchanged.
        if (bs.Value.ToString() == "CD-Like")
        {
          settingsAccess.AddTargetBasicSetting($"Configuration.Profile Management.Slot{num:00}.Slot{num:00}LECMCoilShape", "CDLike");
        }
        else
        {
          settingsAccess.AddTargetBasicSetting($"Configuration.Profile Management.Slot{num:00}.Slot{num:00}LECMCoilShape", bs.Value);
        }
      }

      // Same four slots, but source and target share the setting name; only CATCoilLE changes, to
      // CATCoil, and only that change produces a message.
      for (int num = 1; num <= 4; num++)
      {
        bs = settingsAccess.SourceBasicSetting($"Configuration.Profile Management.Slot{num:00}.Slot{num:00}CoilType");
        if (bs.Value.ToString() == "CATCoilLE")
        {
          settingsAccess.AddTargetBasicSetting($"Configuration.Profile Management.Slot{num:00}.Slot{num:00}CoilType", "CATCoil");
          userMessages.AddInformation($"Remapped Configuration.Profile Management.Slot{num:00}.Slot{num:00}CoilType from CATCoilLE to CATCoil.");
        }
        else
        {
          // Unchanged values are still written so the target gets a coil type for every slot, but
          // no message is added for them.
          settingsAccess.AddTargetBasicSetting($"Configuration.Profile Management.Slot{num:00}.Slot{num:00}CoilType", bs.Value);
        }
      }

      // Entries are independent: a missing source warns and moves on, so one absent setting does
      // not stop the rest. A source listed several times, such as CNK_ZeroSpeedTimeout with six
      // targets, is read again for each target and copies the same value to each.
      foreach (var oSetting in toRemap)
      {
        // Inform user and continue if the source file does not contain the existing setting (which should be a source setting, not target).
        if (!settingsAccess.SourceSettingNames.Contains(oSetting.Item1))
        {
          userMessages.AddWarning($"Cannot remap '{oSetting.Item1}' to '{oSetting.Item2}' because '{oSetting.Item1}' was not found in the source settings file.");
          continue;
        }

        // Item3 selects how the value is read and written; Basic and any enum value not listed
        // both fall to the default single-value copy.
        switch (oSetting.Item3)
        {
          case ParameterTypeEnum.Array:
            // Elements are copied in the order the source array enumerates them, keeping only each
            // element's Value.
            var arr = settingsAccess.SourceArraySetting(oSetting.Item1);
            valuesArr.Clear();

            foreach (IBasicSetting1 x in arr)
              valuesArr.Add(x.Value);

            settingsAccess.AddTargetArraySetting(oSetting.Item2, valuesArr);
            break;
          case ParameterTypeEnum.LookupTable:
            var currentTbl = settingsAccess.SourceLookupTableSetting(oSetting.Item1);

            // Drops the last three characters and appends "IdxArr", so
            // "Control.Cylinders.Global.LocalGlobalTimingTbl" gives
            // "Control.Cylinders.Global.LocalGlobalTimingIdxArr". A name shorter than three
            // characters would make Remove throw, which ends in Convert's catch.
            tempIdxName = oSetting.Item1.Remove(oSetting.Item1.Length - 3, 3) + "IdxArr";
            valuesArr.Clear();
            indexArr.Clear();
            liIndexArrays.Clear();
            foreach (IBasicSetting1 x in currentTbl.IndexArray(tempIdxName))
              indexArr.Add(x.Value);

            // The target index name follows the same rule, giving "Control.Local
            // Interface.LocalGlobalTimingIdxArr"; the index values keep source order but are keyed
            // by the target's name.
            tempIdxName = oSetting.Item2.Remove(oSetting.Item2.Length - 3, 3) + "IdxArr";
            liIndexArrays.Add(tempIdxName, indexArr);
            // Output values are copied as one flat sequence in the order OutputArray yields them,
            // after the index values were collected.
            foreach (IBasicSetting1 x in currentTbl.OutputArray())
              valuesArr.Add(x.Value);

            settingsAccess.AddTargetLookupTableSetting(oSetting.Item2, valuesArr, liIndexArrays);
            break;
          case ParameterTypeEnum.Basic:
          default:
            // The source Value object is passed straight through, so its type is kept as it was
            // read.
            settingsAccess.AddTargetBasicSetting(oSetting.Item2, settingsAccess.SourceBasicSetting(oSetting.Item1).Value);
            break;
        }
        // Reached only after a write; skipped entries produce just the warning above.
        userMessages.AddInformation($"Remapped {oSetting.Item1} to {oSetting.Item2}.");
      }
    }

    /// <summary>
    /// Performs exactly the same reads, writes and messages as GeneralSettingRemappingRevNew, for
    /// the RevA source; the two methods hold separate copies of the table, so an edit to one is not
    /// seen by the other.
    /// </summary>
    private void GeneralSettingRemappingRevA(ISettingsAccess2 settingsAccess, IUserMessages userMessages)
    {
      IBasicSetting1 bs;
      var valuesArr = new List<IConvertible>();
      var indexArr = new List<IConvertible>();
      string tempIdxName = null;
      var liIndexArrays = new Dictionary<string, IEnumerable<IConvertible>>();

      // Remap settings.  They might be the same in name, def, value.
      //  SourceSettingName, TargetSettingName, ParameterType
      Tuple<string, string, ParameterTypeEnum>[] toRemap = new[]
      {
        new Tuple<string, string, ParameterTypeEnum> ("Configuration.Encoder.CNK_NumCylinders", "Control.Encoder.CNK_NumCylinders", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.CNK_TDCAngles", "Control.Encoder.CNK_TDCAngles", ParameterTypeEnum.Array),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.CNK_ZeroSpeedTimeout", "Control.Encoder.CNK_ZeroSpeedTimeout", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.CNK_ZeroSpeedTimeout", "Configuration.Encoder.MainGroup.Crank.MainCrank_ZeroSpeedTimeout", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.CNK_ZeroSpeedTimeout", "Configuration.Encoder.MainGroup.Cam.MainCam_ZeroSpeedTimeout", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.CNK_ZeroSpeedTimeout", "Configuration.Encoder.MainGroup.Sync.MainSync_ZeroSpeedTimeout", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.CNK_ZeroSpeedTimeout", "Configuration.Encoder.EidGroup.Crank.EidCrank_ZeroSpeedTimeout", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.CNK_ZeroSpeedTimeout", "Configuration.Encoder.EidGroup.Cam.EidCam_ZeroSpeedTimeout", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.AlternateToPrimaryFailoverBehavior", "Configuration.Encoder.Global.AlternateToPrimaryFailoverBehavior", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.EnablePrimaryVersusAlternateLossDetection", "Configuration.Encoder.Global.EnablePrimaryVersusAlternateLossDetection", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.PrimaryCanAssertEncoderShutdown", "Configuration.Encoder.Global.PrimaryCanAssertEncoderShutdown", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Control.Encoder.EncoderAlternateSource", "Control.Encoder.AlternateEncoderSource", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Control.Encoder.EncoderPrimarySource", "Control.Encoder.PrimaryEncoderSource", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Control.Encoder.EncoderStateNumberOfSuccessfulRevolutions", "Inputs.Encoder.Global.EncoderStateNumberOfSuccessfulRevolutions", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.AuxGroup.Sync Slip.AuxCrankRequestedAdvance", "Configuration.Encoder.AuxGroup.Sync Slip.Crank.AuxCrankRequestedAdvance", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.AuxGroup.Sync Slip.AuxCrankRequestedRetard", "Configuration.Encoder.AuxGroup.Sync Slip.Crank.AuxCrankRequestedRetard", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.EidGroup.Sync Slip.EidCrankRequestedAdvance", "Configuration.Encoder.EidGroup.Sync Slip.Crank.EidCrankRequestedAdvance", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.EidGroup.Sync Slip.EidCrankRequestedRetard", "Configuration.Encoder.EidGroup.Sync Slip.Crank.EidCrankRequestedRetard", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.MainGroup.Sync Slip.MainCrankRequestedAdvance", "Configuration.Encoder.MainGroup.Sync Slip.Crank.MainCrankRequestedAdvance", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.MainGroup.Sync Slip.MainCrankRequestedRetard", "Configuration.Encoder.MainGroup.Sync Slip.Crank.MainCrankRequestedRetard", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.gErrorCountToStateContinuousLevel", "Configuration.Encoder.Global.gEncoderErrorCountToStateContinuousLevel", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.gErrorCountToStateIncrementBy", "Configuration.Encoder.Global.gEncoderErrorCountToStateIncrementBy", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Configuration.Encoder.gErrorCountToStateIntermittentLevel", "Configuration.Encoder.Global.gEncoderErrorCountToStateIntermittentLevel", ParameterTypeEnum.Basic),
        new Tuple<string, string, ParameterTypeEnum>("Control.Cylinders.Global.LocalGlobalTimingTbl", "Control.Local Interface.LocalGlobalTimingTbl", ParameterTypeEnum.LookupTable),
      };

      // As on the RevNew path, only the text "SourceSpecific" is respaced; any other value is
      // copied as its object.
      bs = settingsAccess.SourceBasicSetting("Configuration.Global.gRemoteTDCOffsetControl");
      if (bs.Value.ToString() == "SourceSpecific")
      {
        settingsAccess.AddTargetBasicSetting("Configuration.Encoder.Global.gEncoderTDCOffsetControl","Source Specific");
      }
      else
      {
        settingsAccess.AddTargetBasicSetting("Configuration.Encoder.Global.gEncoderTDCOffsetControl", bs.Value);
      }

      // Slots 01 to 04 again, with "CD-Like" rewritten to "CDLike" under the LECMCoilShape name.
      for (int num = 1; num <= 4; num++)
      {
        bs = settingsAccess.SourceBasicSetting($"Configuration.Profile Management.Slot{num:00}.Slot{num:00}Shape");
        if (bs.Value.ToString() == "CD-Like")
        {
          settingsAccess.AddTargetBasicSetting($"Configuration.Profile Management.Slot{num:00}.Slot{num:00}LECMCoilShape", "CDLike");
        }
        else
        {
          settingsAccess.AddTargetBasicSetting($"Configuration.Profile Management.Slot{num:00}.Slot{num:00}LECMCoilShape", bs.Value);
        }
      }

      for (int num = 1; num <= 4; num++)
      {
        bs = settingsAccess.SourceBasicSetting($"Configuration.Profile Management.Slot{num:00}.Slot{num:00}CoilType");
        if (bs.Value.ToString() == "CATCoilLE")
        {
          settingsAccess.AddTargetBasicSetting($"Configuration.Profile Management.Slot{num:00}.Slot{num:00}CoilType", "CATCoil");
          userMessages.AddInformation($"Remapped Configuration.Profile Management.Slot{num:00}.Slot{num:00}CoilType from CATCoilLE to CATCoil.");
        }
        else
        {
          settingsAccess.AddTargetBasicSetting($"Configuration.Profile Management.Slot{num:00}.Slot{num:00}CoilType", bs.Value);
        }
      }

      // Same per-entry rules: a missing source warns and continues, and each remapped entry adds
      // one information message.
      foreach (var oSetting in toRemap)
      {
        // Inform user and continue if the source file does not contain the existing setting (which should be a source setting, not target).
        if (!settingsAccess.SourceSettingNames.Contains(oSetting.Item1))
        {
          userMessages.AddWarning($"Cannot remap '{oSetting.Item1}' to '{oSetting.Item2}' because '{oSetting.Item1}' was not found in the source settings file.");
          continue;
        }

        switch (oSetting.Item3)
        {
          case ParameterTypeEnum.Array:
            var arr = settingsAccess.SourceArraySetting(oSetting.Item1);
            valuesArr.Clear();

            foreach (IBasicSetting1 x in arr)
              valuesArr.Add(x.Value);

            settingsAccess.AddTargetArraySetting(oSetting.Item2, valuesArr);
            break;
          case ParameterTypeEnum.LookupTable:
            var currentTbl = settingsAccess.SourceLookupTableSetting(oSetting.Item1);

            // Same name derivation, replacing the trailing three characters with "IdxArr" for the
            // source and then for the target.
            tempIdxName = oSetting.Item1.Remove(oSetting.Item1.Length - 3, 3) + "IdxArr";
            valuesArr.Clear();
            indexArr.Clear();
            liIndexArrays.Clear();
            foreach (IBasicSetting1 x in currentTbl.IndexArray(tempIdxName))
              indexArr.Add(x.Value);

            tempIdxName = oSetting.Item2.Remove(oSetting.Item2.Length - 3, 3) + "IdxArr";
            liIndexArrays.Add(tempIdxName, indexArr);
            foreach (IBasicSetting1 x in currentTbl.OutputArray())
              valuesArr.Add(x.Value);

            settingsAccess.AddTargetLookupTableSetting(oSetting.Item2, valuesArr, liIndexArrays);
            break;
          case ParameterTypeEnum.Basic:
          default:
            settingsAccess.AddTargetBasicSetting(oSetting.Item2, settingsAccess.SourceBasicSetting(oSetting.Item1).Value);
            break;
        }
        userMessages.AddInformation($"Remapped {oSetting.Item1} to {oSetting.Item2}.");
      }
    }

    /// <summary>
    /// For RevB only the per-slot coil type is converted in this step; the TDC offset, shape and
    /// table-driven copies done for the older revisions are not performed.
    /// </summary>
    private void GeneralSettingRemappingRevB(ISettingsAccess2 settingsAccess, IUserMessages userMessages)
    {
      IBasicSetting1 bs;
      for (int num = 1; num <= 4; num++)
      {
        // Read without a presence check for each of Slot01 to Slot04; CATCoilLE becomes CATCoil
        // with a message, other values are copied silently.
        bs = settingsAccess.SourceBasicSetting($"Configuration.Profile Management.Slot{num:00}.Slot{num:00}CoilType");
        if (bs.Value.ToString() == "CATCoilLE")
        {
          settingsAccess.AddTargetBasicSetting($"Configuration.Profile Management.Slot{num:00}.Slot{num:00}CoilType", "CATCoil");
          userMessages.AddInformation($"Remapped Configuration.Profile Management.Slot{num:00}.Slot{num:00}CoilType from CATCoilLE to CATCoil.");
        }
        else
        {
          settingsAccess.AddTargetBasicSetting($"Configuration.Profile Management.Slot{num:00}.Slot{num:00}CoilType", bs.Value);
        }
      }
    }

    /// <summary>
    /// Renames per-segment current-drive parameters: for each profile in TestValues, each pair in
    /// ManageSettings and segments 0 to 15 it copies "profile.SegmentN.profile_SegmentN_short" to
    /// the same path with the long name. Names absent from the source are skipped without any
    /// warning, so a file need not contain every listed profile.
    /// </summary>
    private void CurrentDriveManagementRemappingRevB(ISettingsAccess2 settingsAccess, IUserMessages userMessages)
    {
      // Profile folder names as they appear in source paths; CATCoilLE is the only one whose
      // folder and prefix change in the target.
      var TestValues = new string[] { "InvalidConfig", "StartupDiagnostics", "Slot01RedCoil", "Slot02RedCoil", "Slot03RedCoil", "Slot04RedCoil",
                                    "Slot01BlueCoil", "Slot02BlueCoil", "Slot03BlueCoil", "Slot04BlueCoil",
                                    "Slot01LECMCoil", "Slot02LECMCoil", "Slot03LECMCoil", "Slot04LECMCoil",
                                    "IC920RedCoil", "IC920BlueCoil",
                                    "CDLike", "MegaStrike", "CATCoilLE",
                                    "Custom1", "Custom2", "Custom3", "Custom4", "EMD640DI", "ePCC", "EV6", "LO4000DI", "MP_D1", "MP_D2", "MP_G1",
                                    "PeakAndHold", "SOGAV105HV", "SOGAV105LV", "SOGAV145", "SOGAV2_2", "SOGAV250PB", "SOGAV36", "SOGAV43", "SOGAV65HV", "SOGAV65LV" };
      // Item1 is the leaf suffix in the source name and Item2 the suffix written in the target
      // name.
      var ManageSettings = new Tuple<string, string>[] { new Tuple<string, string>("IDmd", "CurrentDmd"),
                                                   new Tuple<string, string>("Ihysteresis", "CurrentHysteresis"),
                                                   new Tuple<string, string>("EnCurrentStabTime", "EnableCurrentStabilization"),
                                                   new Tuple<string, string>("VFallType", "VoltageFallType"),
                                                   new Tuple<string, string>("VRiseType", "VoltageRiseType"),
                                                   new Tuple<string, string>("BstFetDriveCntrl", "BoostFetDriverCntrl"),
                                                   new Tuple<string, string>("TerminateSegOnSimulTrip", "TerminateOnSimultaneusTrip"),
                                                   new Tuple<string, string>("TerminateSegOnTriggDeass", "TerminateOnTriggerDeasserted"),
                                                   new Tuple<string, string>("TerminateSegOnTimeExpire", "TerminateOnTimeExpire"),
                                                   new Tuple<string, string>("AdcTrigCntrl", "ADCTriggerControl"),
                                                   new Tuple<string, string>("LowFetDriveCntrl", "LowFetDriveControl"),
                                                   new Tuple<string, string>("HighFetDriveCntrl", "HighFetDriveControl"),
                                                   new Tuple<string, string>("MinFetOnTime", "MinFETOnTime"),
                                                   new Tuple<string, string>("MargTimeOnSimultaniousTrip", "MarginTimeOnSimultaniousTrip"),
                                                   new Tuple<string, string>("PWMOutput", "PWMOutputCfg"),
                                                   new Tuple<string, string>("JumpSegmentIdx0", "JumpSegment0"),
                                                   new Tuple<string, string>("JumpSegmentIdx1", "JumpSegment1"),
                                                   new Tuple<string, string>("JumpSegmentIdx2", "JumpSegment2"),
                                                   new Tuple<string, string>("LoCompFiltParam", "LowCompFilterParam"),
                                                   new Tuple<string, string>("HiCompFiltParam", "HighCompFilterParam"),
                                                   new Tuple<string, string>("EnFetBridgeOpenLoopMode", "EnableFetBridgeOpenLoopMode"),
                                                   new Tuple<string, string>("TerminateSegOnTripLowSide", "TerminateOnTripLowSide"),
                                                   new Tuple<string, string>("TerminateSegOnTripHighSide", "TerminateOnTripHighSide"),
                                                   new Tuple<string, string>("TerminateSegOnUnTripHighSide", "TerminateOnUnTripHighSide")
      };
      // Loop order is profile, then pair, then segment: 40 profiles by 24 pairs by 16 segments
      // gives up to 15,360 name checks, fewer once the IDmd skip below applies.
      foreach (var t in TestValues)
      {
        foreach (var m in ManageSettings)
        {

          //Added var t due to RedCoil names cannot be modified
          if (t.Contains("RedCoil") || t.Contains("BlueCoil"))
          {
            if (m.Item1 == "IDmd")
            {
              continue;
            }

          }

          // For CATCoilLE both the target folder and the name prefix become CATCoil: with i = 0
          // and the IDmd pair, "…CATCoilLE.Segment0.CATCoilLE_Segment0_IDmd" is copied to
          // "…CATCoil.Segment0.CATCoil_Segment0_CurrentDmd".
          if (t == "CATCoilLE")
          {
            // The segment index is written without padding, so names run from Segment0 to
            // Segment15.
            for (int i = 0; i < 16; ++i)
            {
              var sourceString = $"Configuration.Current Drive Management.{ t }.Segment{ i }.{ t }_Segment{ i }_{ m.Item1 }";
              var targetString = $"Configuration.Current Drive Management.CATCoil.Segment{ i }.CATCoil_Segment{ i }_{ m.Item2 }";
              // Checked against the source set before reading, so SourceBasicSetting is called
              // only for names the source lists.
              if (settingsAccess.SourceSettingNames.Contains(sourceString))
              {
                settingsAccess.AddTargetBasicSetting(targetString, settingsAccess.SourceBasicSetting(sourceString).Value);
                userMessages.AddInformation($"Remapped {sourceString} to {targetString}.");
              }
            }
          }
          else
          {
            for (int i = 0; i < 16; ++i)
            {
              // Other profiles keep their folder and prefix: t = "EV6", pair ("PWMOutput",
              // "PWMOutputCfg") and i = 7 copy "…EV6.Segment7.EV6_Segment7_PWMOutput" to
              // "…EV6.Segment7.EV6_Segment7_PWMOutputCfg".
              var sourceString = $"Configuration.Current Drive Management.{ t }.Segment{ i }.{ t }_Segment{ i }_{ m.Item1 }";
              var targetString = $"Configuration.Current Drive Management.{ t }.Segment{ i }.{ t }_Segment{ i }_{ m.Item2 }";
              if (settingsAccess.SourceSettingNames.Contains(sourceString))
              {
                settingsAccess.AddTargetBasicSetting(targetString, settingsAccess.SourceBasicSetting(sourceString).Value);
                userMessages.AddInformation($"Remapped {sourceString} to {targetString}.");
              }
            }
          }

        }
      }
    }

    /// <summary>
    /// Uses the same profile and pair lists as the RevB method; the CATCoilLE rename is done by
    /// text replacement on the target name instead of a separate branch, which yields the same
    /// target names.
    /// </summary>
    private void CurrentDriveManagementRemappingRevA(ISettingsAccess2 settingsAccess, IUserMessages userMessages)
    {
      var TestValues = new string[] { "InvalidConfig", "StartupDiagnostics", "Slot01RedCoil", "Slot02RedCoil", "Slot03RedCoil", "Slot04RedCoil",
                                    "Slot01BlueCoil", "Slot02BlueCoil", "Slot03BlueCoil", "Slot04BlueCoil",
                                    "Slot01LECMCoil", "Slot02LECMCoil", "Slot03LECMCoil", "Slot04LECMCoil",
                                    "IC920RedCoil", "IC920BlueCoil",
                                    "CDLike", "MegaStrike", "CATCoilLE",
                                    "Custom1", "Custom2", "Custom3", "Custom4", "EMD640DI", "ePCC", "EV6", "LO4000DI", "MP_D1", "MP_D2", "MP_G1",
                                    "PeakAndHold", "SOGAV105HV", "SOGAV105LV", "SOGAV145", "SOGAV2_2", "SOGAV250PB", "SOGAV36", "SOGAV43", "SOGAV65HV", "SOGAV65LV" };
      var ManageSettings = new Tuple<string, string>[] { new Tuple<string, string>("IDmd", "CurrentDmd"),
                                                   new Tuple<string, string>("Ihysteresis", "CurrentHysteresis"),
                                                   new Tuple<string, string>("EnCurrentStabTime", "EnableCurrentStabilization"),
                                                   new Tuple<string, string>("VFallType", "VoltageFallType"),
                                                   new Tuple<string, string>("VRiseType", "VoltageRiseType"),
                                                   new Tuple<string, string>("BstFetDriveCntrl", "BoostFetDriverCntrl"),
                                                   new Tuple<string, string>("TerminateSegOnSimulTrip", "TerminateOnSimultaneusTrip"),
                                                   new Tuple<string, string>("TerminateSegOnTriggDeass", "TerminateOnTriggerDeasserted"),
                                                   new Tuple<string, string>("TerminateSegOnTimeExpire", "TerminateOnTimeExpire"),
                                                   new Tuple<string, string>("AdcTrigCntrl", "ADCTriggerControl"),
                                                   new Tuple<string, string>("LowFetDriveCntrl", "LowFetDriveControl"),
                                                   new Tuple<string, string>("HighFetDriveCntrl", "HighFetDriveControl"),
                                                   new Tuple<string, string>("MinFetOnTime", "MinFETOnTime"),
                                                   new Tuple<string, string>("MargTimeOnSimultaniousTrip", "MarginTimeOnSimultaniousTrip"),
                                                   new Tuple<string, string>("PWMOutput", "PWMOutputCfg"),
                                                   new Tuple<string, string>("JumpSegmentIdx0", "JumpSegment0"),
                                                   new Tuple<string, string>("JumpSegmentIdx1", "JumpSegment1"),
                                                   new Tuple<string, string>("JumpSegmentIdx2", "JumpSegment2"),
                                                   new Tuple<string, string>("LoCompFiltParam", "LowCompFilterParam"),
                                                   new Tuple<string, string>("HiCompFiltParam", "HighCompFilterParam"),
                                                   new Tuple<string, string>("EnFetBridgeOpenLoopMode", "EnableFetBridgeOpenLoopMode"),
                                                   new Tuple<string, string>("TerminateSegOnTripLowSide", "TerminateOnTripLowSide"),
                                                   new Tuple<string, string>("TerminateSegOnTripHighSide", "TerminateOnTripHighSide"),
                                                   new Tuple<string, string>("TerminateSegOnUnTripHighSide", "TerminateOnUnTripHighSide")
      };
      // Same profile, pair and segment loop order as the RevB method.
      foreach (var t in TestValues)
      {
        foreach (var m in ManageSettings)
        {
          //Added var t due to RedCoil names cannot be modified
          if (t.Contains("RedCoil") || t.Contains("BlueCoil"))
          {
            // Same skip of the IDmd pair for RedCoil and BlueCoil profiles, moving to the next
            // pair.
            if (m.Item1 == "IDmd")
            {
              continue;
            }
          }

          for (int i = 0; i < 16; ++i)
          {
            var sourceString = $"Configuration.Current Drive Management.{ t }.Segment{ i }.{ t }_Segment{ i }_{ m.Item1 }";
            var targetString = $"Configuration.Current Drive Management.{ t }.Segment{ i }.{ t }_Segment{ i }_{ m.Item2 }";

            // No pair name contains "CATCoilLE", so only t can put it into the target; Replace
            // changes both the folder and the prefix in one pass.
            if (targetString.Contains("CATCoilLE"))
            {
              targetString = targetString.Replace("CATCoilLE", "CATCoil");
            }

            // Missing source names are skipped without a message, as in the RevB method.
            if (settingsAccess.SourceSettingNames.Contains(sourceString))
            {
              settingsAccess.AddTargetBasicSetting(targetString, settingsAccess.SourceBasicSetting(sourceString).Value);
              userMessages.AddInformation($"Remapped {sourceString} to {targetString}.");
            }
          }
        }
      }
    }

    /// <summary>
    /// Uses a different profile list from the other two revisions, sends some source profiles to
    /// differently named target folders, and restricts the slot-based profiles to one segment and
    /// one pair.
    /// </summary>
    private void CurrentDriveManagementRemappingRevNew(ISettingsAccess2 settingsAccess, IUserMessages userMessages)
    {
      // Includes source-only names such as CustomIgnition, CustomInjection, DuapInjector,
      // GanserMicroPilot and SOGAV65, which the switch below writes under other folder names.
      var TestValues = new string[] { "InvalidConfig", "StartupDiagnostics", "Slot01RedCoil", "Slot02RedCoil", "Slot03RedCoil", "Slot04RedCoil",
                      "Slot01LECMCoil", "Slot02LECMCoil", "Slot03LECMCoil", "Slot04LECMCoil",
                      "CDLike", "MegaStrike",
                      "CustomIgnition", "CustomInjection",
                      "EMD640DI", "ePCC", "EV6", "LO4000DI", "DuapInjector",
                      "GanserMicroPilot",
                      "PeakAndHold", "SOGAV105HV", "SOGAV105LV", "SOGAV2_2", "SOGAV65"};
      var ManageSettings = new Tuple<string, string>[] { new Tuple<string, string>("IDmd", "CurrentDmd"),
                                                   new Tuple<string, string>("Ihysteresis", "CurrentHysteresis"),
                                                   new Tuple<string, string>("EnCurrentStabTime", "EnableCurrentStabilization"),
                                                   new Tuple<string, string>("VFallType", "VoltageFallType"),
                                                   new Tuple<string, string>("VRiseType", "VoltageRiseType"),
                                                   new Tuple<string, string>("BstFetDriveCntrl", "BoostFetDriverCntrl"),
                                                   new Tuple<string, string>("TerminateSegOnSimulTrip", "TerminateOnSimultaneusTrip"),
                                                   new Tuple<string, string>("TerminateSegOnTriggDeass", "TerminateOnTriggerDeasserted"),
                                                   new Tuple<string, string>("TerminateSegOnTimeExpire", "TerminateOnTimeExpire"),
                                                   new Tuple<string, string>("AdcTrigCntrl", "ADCTriggerControl"),
                                                   new Tuple<string, string>("LowFetDriveCntrl", "LowFetDriveControl"),
                                                   new Tuple<string, string>("HighFetDriveCntrl", "HighFetDriveControl"),
                                                   new Tuple<string, string>("MinFetOnTime", "MinFETOnTime"),
                                                   new Tuple<string, string>("MargTimeOnSimultaniousTrip", "MarginTimeOnSimultaniousTrip"),
                                                   new Tuple<string, string>("PWMOutput", "PWMOutputCfg"),
                                                   new Tuple<string, string>("JumpSegmentIdx0", "JumpSegment0"),
                                                   new Tuple<string, string>("JumpSegmentIdx1", "JumpSegment1"),
                                                   new Tuple<string, string>("JumpSegmentIdx2", "JumpSegment2"),
                                                   new Tuple<string, string>("LoCompFiltParam", "LowCompFilterParam"),
                                                   new Tuple<string, string>("HiCompFiltParam", "HighCompFilterParam"),
                                                   new Tuple<string, string>("EnFetBridgeOpenLoopMode", "EnableFetBridgeOpenLoopMode"),
                                                   new Tuple<string, string>("TerminateSegOnTripLowSide", "TerminateOnTripLowSide"),
                                                   new Tuple<string, string>("TerminateSegOnTripHighSide", "TerminateOnTripHighSide"),
                                                   new Tuple<string, string>("TerminateSegOnUnTripHighSide", "TerminateOnUnTripHighSide")
      };
      foreach (var t in TestValues)
      {
        foreach (var m in ManageSettings)
        {
          //Added var t due to RedCoil names cannot be modified
          if (t.Contains("RedCoil") || t.Contains("BlueCoil"))
          {
            if (m.Item1 == "IDmd")
            {
              continue;
            }
          }

          // Both names are rebuilt for each segment; every path through the switch either assigns
          // both or continues to the next segment.
          for (int i = 0; i < 16; ++i)
          {
            var sourceString = "";
            var targetString = "";

            // The switch decides only the target folder and prefix; the source name is always
            // built from t.
            switch (t)
            {
              case "Slot01LECMCoil":
              case "Slot02LECMCoil":
              case "Slot03LECMCoil":
              case "Slot04LECMCoil":
              case "Slot01RedCoil":
              case "Slot02RedCoil":
              case "Slot03RedCoil":
              case "Slot04RedCoil":
                // Profiles in this group produce a name only for segment 2 and the IDmd pair;
                // every other segment and pair continues to the next segment. For Slot02LECMCoil
                // that copies "…Slot02LECMCoil.Segment2.Slot02LECMCoil_Segment2_IDmd" to
                // "…_Segment2_CurrentDmd".
                if (i != 2 || m.Item1 != "IDmd")
                  continue;

                sourceString = $"Configuration.Current Drive Management.{ t }.Segment{ i }.{ t }_Segment{ i }_{ m.Item1 }";
                targetString = $"Configuration.Current Drive Management.{ t }.Segment{ i }.{ t }_Segment{ i }_{ m.Item2 }";
                break;
              // With i = 1 and the VRiseType pair,
              // "…CustomIgnition.Segment1.CustomIgnition_Segment1_VRiseType" is copied to
              // "…Custom1.Segment1.Custom1_Segment1_VoltageRiseType".
              case "CustomIgnition":
                sourceString = $"Configuration.Current Drive Management.{ t }.Segment{ i }.{ t }_Segment{ i }_{ m.Item1 }";
                targetString = $"Configuration.Current Drive Management.Custom1.Segment{ i }.Custom1_Segment{ i }_{ m.Item2 }";
                break;
              // CustomInjection is written under the Custom2 folder and prefix.
              case "CustomInjection":
                sourceString = $"Configuration.Current Drive Management.{ t }.Segment{ i }.{ t }_Segment{ i }_{ m.Item1 }";
                targetString = $"Configuration.Current Drive Management.Custom2.Segment{ i }.Custom2_Segment{ i }_{ m.Item2 }";
                break;
              case "EMD640":
                sourceString = $"Configuration.Current Drive Management.{ t }.Segment{ i }.{ t }_Segment{ i }_{ m.Item1 }";
                targetString = $"Configuration.Current Drive Management.EMD640DI.Segment{ i }.EMD640DI_Segment{ i }_{ m.Item2 }";
                break;
              // DuapInjector is written under the MP_D1 folder and prefix.
              case "DuapInjector":
                sourceString = $"Configuration.Current Drive Management.{ t }.Segment{ i }.{ t }_Segment{ i }_{ m.Item1 }";
                targetString = $"Configuration.Current Drive Management.MP_D1.Segment{ i }.MP_D1_Segment{ i }_{ m.Item2 }";
                break;
              // GanserMicroPilot is written under the MP_G1 folder and prefix.
              case "GanserMicroPilot":
                sourceString = $"Configuration.Current Drive Management.{ t }.Segment{ i }.{ t }_Segment{ i }_{ m.Item1 }";
                targetString = $"Configuration.Current Drive Management.MP_G1.Segment{ i }.MP_G1_Segment{ i }_{ m.Item2 }";
                break;
              case "MTU4000":
                sourceString = $"Configuration.Current Drive Management.{ t }.Segment{ i }.{ t }_Segment{ i }_{ m.Item1 }";
                targetString = $"Configuration.Current Drive Management.LO4000DI.Segment{ i }.LO4000DI_Segment{ i }_{ m.Item2 }";
                break;
              // SOGAV65 is written only under SOGAV65HV; nothing from it goes to SOGAV65LV.
              case "SOGAV65":
                sourceString = $"Configuration.Current Drive Management.{ t }.Segment{ i }.{ t }_Segment{ i }_{ m.Item1 }";
                targetString = $"Configuration.Current Drive Management.SOGAV65HV.Segment{ i }.SOGAV65HV_Segment{ i }_{ m.Item2 }";
                break;
              // Remaining profiles keep their folder and prefix, and only the leaf suffix is
              // renamed.
              default:
                sourceString = $"Configuration.Current Drive Management.{ t }.Segment{ i }.{ t }_Segment{ i }_{ m.Item1 }";
                targetString = $"Configuration.Current Drive Management.{ t }.Segment{ i }.{ t }_Segment{ i }_{ m.Item2 }";
                break;
            }

            if (targetString.Contains("CATCoilLE"))
            {
              targetString = targetString.Replace("CATCoilLE", "CATCoil");
            }

            // A missing source name is skipped without a message.
            if (settingsAccess.SourceSettingNames.Contains(sourceString))
            {
              settingsAccess.AddTargetBasicSetting(targetString, settingsAccess.SourceBasicSetting(sourceString).Value);
              userMessages.AddInformation($"Remapped {sourceString} to {targetString}.");
            }
          }
        }
      }
    }

    /// <summary>
    /// Converts two enumerated apply-to-interface settings into eight-element flag arrays written
    /// under the same names. Each is handled only when the source lists it and its value text is
    /// non-empty; otherwise nothing is written and no message is added.
    /// </summary>
    private void MisfireAndSkipfireInterfaceRemapping(ISettingsAccess2 settingsAccess, IUserMessages userMessages)
    {
      // Shared by both settings; each branch assigns a fresh array before the write that uses it.
      byte[] MarMap;

      string MarSetting = "Configuration.Misfire Test Mode.MisfireTestModeApplyToControlInterfaceSelect";
      string SfSetting = "Configuration.Skip Fire.SkipFireApplyToInterfaceSelect";
      //Check for settings to exist
      if (settingsAccess.SourceSettingNames.Contains(MarSetting))
      {
        // The null-conditional chain turns a null setting or null value into null, which
        // IsNullOrEmpty then treats like an absent value.
        string tmp = settingsAccess.SourceBasicSetting(MarSetting)?.Value?.ToString();
        if (!string.IsNullOrEmpty(tmp))
        {
          // Equals is ordinal and case-sensitive. As the branches show, position 0 is set for
          // Local, 1 for Remote #01, 2 for Remote #02, and All Interfaces sets all eight.
          if (tmp.Equals("All Interfaces"))
          {
            MarMap = new byte[] { 1, 1, 1, 1, 1, 1, 1, 1 };
          }
          else if (tmp.Equals("Local Interface"))
          {
            MarMap = new byte[] { 1, 0, 0, 0, 0, 0, 0, 0 };
          }
          else if (tmp.Equals("Remote #01 Interface"))
          {
            MarMap = new byte[] { 0, 1, 0, 0, 0, 0, 0, 0 };
          }
          else if (tmp.Equals("Remote #02 Interface"))
          {
            MarMap = new byte[] { 0, 0, 1, 0, 0, 0, 0, 0 };
          }
          else
          {
            //Invalid Bitfield "MarSetting" OR Remote#01&Remote#02
            MarMap = new byte[] { 0, 1, 1, 0, 0, 0, 0, 0 };
          }
          //Assigns Map to Source Setting to be Written towards Target
          settingsAccess.AddTargetArraySetting(MarSetting, MarMap.Select<byte, IConvertible>(x => x));
          // The message reports that a conversion happened, not which map was chosen.
          userMessages.AddInformation($"Updated {MarSetting} from enumeration to map");

        }
      }

      //SkipFire

      if (settingsAccess.SourceSettingNames.Contains(SfSetting))
      {
        // Same null handling as the misfire setting above.
        string tmp2 = settingsAccess.SourceBasicSetting(SfSetting)?.Value?.ToString();
        if (!string.IsNullOrEmpty(tmp2))
        {
          // Skip fire has no all-interfaces case: any non-empty value other than Local or Remote
          // #01 sets only position 2.
          if (tmp2.Equals("Local Interface"))
          {
            MarMap = new byte[] { 1, 0, 0, 0, 0, 0, 0, 0 };
          }
          else if (tmp2.Equals("Remote #01 Interface"))
          {
            MarMap = new byte[] { 0, 1, 0, 0, 0, 0, 0, 0 };
          }
          else
          {
            MarMap = new byte[] { 0, 0, 1, 0, 0, 0, 0, 0 };
          }
          // Select widens each byte to IConvertible, which byte implements, so the map is passed
          // as a sequence of IConvertible like the other array writes.
          settingsAccess.AddTargetArraySetting(SfSetting, MarMap.Select<byte, IConvertible>(x => x));
          userMessages.AddInformation($"Updated {SfSetting} from enumeration to map");
        }
      }
    }

    /// <summary>
    /// Rewrites the DOut state-control selection text to new labels under the same name, only when
    /// the source lists the setting with a non-empty value.
    /// </summary>
    private void DOutRemapping(ISettingsAccess2 settingsAccess, IUserMessages userMessages)
    {
      string tempString = null;

      string MarSetting = "Control.DOut.DOutStateControlSelect";
      //Check for settings to exist
      if (settingsAccess.SourceSettingNames.Contains(MarSetting))
      {
        string tmp = settingsAccess.SourceBasicSetting(MarSetting)?.Value?.ToString();
        if (!string.IsNullOrEmpty(tmp))
        {
          // Checks run in order and the first match wins: exact "FiringStatus", then any text
          // containing "Encoder Error", then exact "EncoderFailover". So "Alternate Encoder Error"
          // and "Primary Encoder Error" both become "Primary Encoder Error".
          if (tmp.Equals("FiringStatus"))
          {
            tempString = "Firing Status";
          }
          else if (tmp.Contains("Encoder Error"))
          {
            tempString = "Primary Encoder Error";
          }
          else if (tmp.Equals("EncoderFailover"))
          {
            tempString = "Encoder Failover";
          }
          else
          {
            // An unmatched value is still written and reported, with identical before and after
            // text in the message.
            tempString = tmp;
          }
          settingsAccess.AddTargetBasicSetting(MarSetting, tempString);
          userMessages.AddInformation($"Updated {MarSetting} from enumeration value '{tmp}' to '{tempString}'");

        }
      }

    }

    /// <summary>
    /// Writes two fixed target values whatever the source holds; only the RevNew and RevA branches
    /// of Convert call it.
    /// </summary>
    private void ForceSettings(ISettingsAccess2 settingsAccess, IUserMessages userMessages)
    {
      string tempString = null;

      string MarSetting = "Configuration.Speeds.MainSpeed4.MainSpeed4_Interface";
      tempString = "Digital";

      settingsAccess.AddTargetBasicSetting(MarSetting, tempString);
      userMessages.AddInformation($"Forced {MarSetting} to '{tempString}'");

      MarSetting = "Configuration.Global.Remote Interfaces.Cylinder Control 3.gEnableRemoteCylinderControlInterface3";
      // Written as the boolean false, not as text, unlike the "Digital" value above.
      settingsAccess.AddTargetBasicSetting(MarSetting, false);
      userMessages.AddInformation($"Forced {MarSetting} to 'false'");
    }

    /// <summary>
    /// Scans every source setting name; those whose name part, as returned by
    /// GetSettingNameWithoutPath, starts with "Action1_Condition_" have exact "Confirmed" rewritten
    /// to "Active" and any value containing "PreviouslyActive" rewritten to "Stored". Other values
    /// are not written by this method.
    /// </summary>
    private void FaultConditionRemapping(ISettingsAccess2 settingsAccess, IUserMessages userMessages)
    {
      // Shared across iterations and reassigned before each use.
      string tempString = null;
      foreach (var setting in settingsAccess.SourceSettingNames)
      {
        // The returned name part, not the full path, is what the prefix test sees.
        setting.GetSettingNameWithoutPath(out string tempSetting);
        if (tempSetting.StartsWith("Action1_Condition_"))
        {
            string tmp2 = settingsAccess.SourceBasicSetting(setting)?.Value?.ToString();
            if (!string.IsNullOrEmpty(tmp2))
            {
                // Exact match is tested first and the substring match second, so "Confirmed" never
                // reaches the PreviouslyActive test.
                if (tmp2.Equals("Confirmed"))
                {
                  tempString = "Active";

                  settingsAccess.AddTargetBasicSetting(setting, tempString);
                  userMessages.AddInformation($"Updated {setting} from enumeration value '{tmp2}' to '{tempString}'");
                }
                else if (tmp2.Contains("PreviouslyActive"))
                {
                  tempString = "Stored";

                  settingsAccess.AddTargetBasicSetting(setting, tempString);
                  userMessages.AddInformation($"Updated {setting} from enumeration value '{tmp2}' to '{tempString}'");
                }
            }
        }
      }
    }

    /// <summary>
    /// Identifies which of two known five-value keys the source CAT7E5324TR key 1 holds and
    /// overwrites it with a six-value key under the same name. Returns with nothing written when
    /// the key cannot be read as exactly five doubles, or when it matches neither; in that second
    /// case it warns only if a pattern selector uses CAT7E5324TR.
    /// </summary>
    private void RemapCAT7E5324TREncoderWheelKey(ISettingsAccess2 settingsAccess, IUserMessages userMessages)
    {
      // Every value is a multiple of 1/16, for example 0.6875 = 11/16 and 1.3125 = 21/16, so each
      // is exactly representable as a double and the == comparisons below are exact.
      var keyACWTrigger_AdvancingEdge = new double[5] { 1.0, 0.6875, 1.8125, 0.75, 1.0 };
      var keyACWTrigger_RetardingEdge = new double[5] { 1.0, 1.3125, 0.5625, 1.4375, 1.0 };

      string DecoderPatternKey1Name = "Configuration.Encoder.Patterns.CAT7E5324TR.CAT7E5324TR_Key_1_Values";

      // Read only when the key matches neither known form.
      string[] DecoderPatternSelectorSettings = new string[]
      {
        "Configuration.Encoder.MainGroup.Crank.MainCrank_PatternSelector",
        "Configuration.Encoder.MainGroup.Cam.MainCam_PatternSelector",
        "Configuration.Encoder.MainGroup.Sync.MainSync_PatternSelector",
        "Configuration.Encoder.EidGroup.Crank.EidCrank_PatternSelector",
        "Configuration.Encoder.EidGroup.Cam.EidCam_PatternSelector",
        "Configuration.Encoder.EidGroup.Sync.EidSync_PatternSelector",
        "Configuration.Encoder.AuxGroup.Crank.AuxCrank_PatternSelector",
        "Configuration.Encoder.AuxGroup.Cam.AuxCam_PatternSelector"
      };

      IBasicSetting1 patterSelectorSetting;

      // Returns silently if the array cannot be read as doubles or holds other than five values;
      // the || short-circuits, so Length is read only after a successful read.
      if (!settingsAccess.SourceArraySetting(DecoderPatternKey1Name).GetArraySettingAsDoubleArray(out double[] keyValues) || keyValues.Length != 5)
        return;

      // Starts false and is set true only by the retarding-edge match.
      bool keyIsFrom7E5324 = false;

      if (keyValues[0] == keyACWTrigger_AdvancingEdge[0] &&
          keyValues[1] == keyACWTrigger_AdvancingEdge[1] &&
          keyValues[2] == keyACWTrigger_AdvancingEdge[2] &&
          keyValues[3] == keyACWTrigger_AdvancingEdge[3] &&
          keyValues[4] == keyACWTrigger_AdvancingEdge[4])
      {
        // An advancing-edge key leaves the flag false, which selects the falling-edge replacement
        // below.
        keyIsFrom7E5324 = false;
      }
      else if (keyValues[0] == keyACWTrigger_RetardingEdge[0] &&
          keyValues[1] == keyACWTrigger_RetardingEdge[1] &&
          keyValues[2] == keyACWTrigger_RetardingEdge[2] &&
          keyValues[3] == keyACWTrigger_RetardingEdge[3] &&
          keyValues[4] == keyACWTrigger_RetardingEdge[4])
      {
        // A retarding-edge key sets the flag, which selects the rising-edge replacement below.
        keyIsFrom7E5324 = true;
      }
      else
      {
        // Neither key matched, so the selectors decide whether to warn before returning.
        for (int i = 0; i < DecoderPatternSelectorSettings.Length; i++)
        {
          patterSelectorSetting = settingsAccess.SourceBasicSetting(DecoderPatternSelectorSettings[i]);

          // A null setting is skipped rather than read.
          if (patterSelectorSetting != null)
          {
            if (patterSelectorSetting.Value?.ToString() == "CAT7E5324TR")
            {
              // The first selector set to CAT7E5324TR ends the search with a single warning and no
              // write.
              userMessages.AddWarning("WARNING.  Failed to remap CAT7E5324TR pattern key.  Manual re-configuration is required.");
              return;
            }
          }
        }

        // A key matching neither form with no selector using the pattern is left as it is, without
        // any message.
        return;
      }

      // The replacement holds six values, one more than the five the source key was required to
      // have.
      var newDecoderKeyValues = new List<IConvertible>();

      string userMessage;

      // True means the source held the retarding-edge key, which maps to rising-edge sync; false
      // maps the advancing-edge key to falling-edge sync.
      if (keyIsFrom7E5324)
      {
        newDecoderKeyValues.Add(0.5);
        newDecoderKeyValues.Add(0.5);
        newDecoderKeyValues.Add(0.8125);
        newDecoderKeyValues.Add(0.8125);
        newDecoderKeyValues.Add(0.8125);
        newDecoderKeyValues.Add(0.5);

        userMessage = "Remapped CAT7E5324TR pattern for CW Rotation, Rising Edge Sync.";
      }
      else
      {
        newDecoderKeyValues.Add(0.5);
        newDecoderKeyValues.Add(0.1875);
        newDecoderKeyValues.Add(0.1875);
        newDecoderKeyValues.Add(0.1875);
        newDecoderKeyValues.Add(0.5);
        newDecoderKeyValues.Add(0.5);

        userMessage = "Remapped CAT7E5324TR pattern for CW Rotation, Falling Edge Sync.";
      }

      // Written under the same setting name as the source key, replacing its five values with the
      // six chosen above.
      settingsAccess.AddTargetArraySetting(DecoderPatternKey1Name, newDecoderKeyValues);
      userMessages.AddInformation(userMessage);
    }
  }
}
