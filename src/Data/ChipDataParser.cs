/*
 * Loads chip templates into ChipModel objects. A file or buffer is read as UTF-8 text and split
 * into lines, and its first line is checked. The lines are then parsed by ChipDSLParser into a
 * DSLScript, and a model is built from its definition blocks. The chipheader block becomes the
 * ChipHeader, and the infos_base, params_recvcard_cap and params_extendproperty blocks are
 * required. Each of those, and every other block except chipheader, becomes a PropertiesMap keyed
 * by its tag. When loading from a file, a sibling "registers" file is read into a
 * ChipRegistersConfig, sized by infos_base's RegistersAmount and registered in DataContainer under
 * the header's Id and Version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using RalsaTia.Common;
using RalsaTia.Diagnostics;
using RalsaTia.Data.Scripts;


namespace RalsaTia.Data
{
  /// <summary>
  /// 数据解析器
  /// </summary>
  static class ChipDataParser
  {
    /// <summary>
    /// Reports whether the file parses as a chip template and, on success, returns only its header;
    /// the model is discarded, no register file is loaded, and the fixed name "vaildchiptemplate"
    /// is used as the script name instead of the file name.
    /// </summary>
    public static bool CheckChipTemplateFile(string templateFileName, out ChipHeader chipHeader)
    {
      chipHeader = null;
      if (!FileUtils.ReadBytesFromFile(templateFileName, out var buffer))
      {
        return false;
      }

      if (LoadChipModelFromBuffer(buffer, "vaildchiptemplate", out var chipModel))
      {
        chipHeader = chipModel.Header;
        return true;
      }

      return false;
    }

    /// <summary>
    /// 从文件中加载芯片模型
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="chipModel"></param>
    /// <returns></returns>
    public static bool LoadChipModelFromFile(string fileName, out ChipModel chipModel)
    {
      chipModel = null;

      // Only a last dot-separated segment of exactly "ct" passes, compared case-sensitively:
      // "chip.ct" is accepted, while "chip.CT" and "chip.ct.bak" are rejected.
      if (fileName.Split('.').Last() != "ct")
      {
        return false;
      }

      if (!FileUtils.ReadBytesFromFile(fileName, out var buffer))
      {
        return false;
      }

      if (!LoadChipModelFromBuffer(buffer, fileName, out chipModel))
      {
        return false;
      }
      // Lists the files in the template's own directory and keeps those whose names appear in
      // Define.ChipPackageIncludeFiles, keyed by file name; names are unique within one directory,
      // so ToDictionary does not hit duplicates.
      var files = new FileInfo(fileName).Directory.GetFiles();
      var acceptableFiles = files
          .Where(x => Define.ChipPackageIncludeFiles.Contains(x.Name) && x.Extension != "ct")
          .ToDictionary(x => x.Name);

      // The register file is loaded only if present, and its bool result is not checked, so the
      // method still returns true when that load fails.
      if (acceptableFiles.ContainsKey("registers"))
      {
        string regFileName = acceptableFiles["registers"].FullName;
        LoadChipRegistersConfigByFileName(regFileName, chipModel);
      }

      return true;
    }

    /// <summary>
    /// Tags consumed by the required steps of ParseChipData; RegChipModelOtherProperties skips
    /// these so they are not built twice and chipheader never becomes a property map.
    /// </summary>
    static readonly List<string>MustUseTags=new List<string>()
    {
      "infos_base",
      "params_extendproperty",
      "chipheader",
      "params_recvcard_cap"
    };
   
    /// <summary>
    /// 从缓冲中读取芯片模型
    /// </summary>
    /// <param name="buffer"></param>
    /// <param name="name">名字</param>
    /// <param name="chipModel"></param>
    /// <returns></returns>
    public static bool LoadChipModelFromBuffer(byte[] buffer,string name, out ChipModel chipModel)
    {
      // Trailing '\r', spaces and tabs are trimmed from each line, so LF and CRLF text give the
      // same lines, while leading indentation is kept; the given name serves as both file name and
      // script name.
      var text = Encoding.UTF8.GetString(buffer);
      var lines = text.Split('\n').Select(x=>x.TrimEnd('\r',' ','\t')).ToArray();

      return ParseChipData(lines, name, name, out chipModel);
    }

    /// <summary>
    /// 从缓冲中读取芯片寄存器设置
    /// </summary>
    /// <param name="buffer"></param>
    /// <param name="chipModel"></param>
    /// <returns></returns>
    public static bool LoadChipRegistersConfigByBuffer(byte[] buffer, ChipModel chipModel)
    {
      //获得寄存器数量
      var registerCount = (int)chipModel.PropertyMapField["infos_base"].Get<DValue>("RegistersAmount").Value;
      // The default-value array must be sized before parsing because FromBuffer copies entries
      // into it by index; this requires the model to already hold an infos_base map, and the
      // script name becomes "RegCfg:" followed by the header Name.
      var chipConfig = new ChipRegistersConfig();
      chipConfig.InitRegisters(registerCount);
      if (chipConfig.FromBuffer(buffer, "RegCfg:"+chipModel.Header.Name))
      {
        //加载到指定的芯片模型
        if (DefaultConfigs.LoadChipModelDefaultRegisters(chipModel, chipConfig))
        {
          // Registration happens only when parsing and applying the defaults to the model both
          // succeed; otherwise nothing is registered and false is returned.
          DataContainer.RegistChipRegisterConfig(chipModel.Header.Id, chipModel.Header.Version, chipConfig);
          return true;
        }

      }

      return false;
    }

    /// <summary>
    /// 解析芯片数据
    /// </summary>
    /// <param name="lines"></param>
    /// <param name="fileName"></param>
    /// <param name="scriptName"></param>
    /// <param name="chipModel"></param>
    /// <returns></returns>
    public static bool ParseChipData(IEnumerable<string> lines, string fileName, string scriptName, out ChipModel chipModel)
    {
      chipModel = null;

      // Only the first line is checked, after trimming spaces and tabs from both ends; First
      // throws on an empty sequence, although lines produced by Split always contain at least one
      // element.
      if (!FileUtils.IsVaildChipFileLinesByOneLine(lines.First().Trim(' ', '\t')))
      {
        return false;
      }
      if (!ChipDSLParser.ParseLines(lines, out DSLScript script, scriptName))
        return false;

      ChipModel model = null;

      //解析芯片头部
      // FindBlock throws for a missing block, so a template without one is rejected first.
      if (!script.DefBlocks.Exists(x => x.Tag == "chipheader"))
        return false;
      var header = script.FindBlock("chipheader") as DefBlock;
      // Header fields are read from the chipheader definitions before any property block, because
      // the ChipModel is constructed from the header.
      var chipHeader = ParseChipHeader(header.Definitions);
      model = new ChipModel(chipHeader);

      //默认参数块
      if (!RegChipModelPropertiesByDefBlock(model, script, "infos_base")
          || !RegChipModelPropertiesByDefBlock(model, script, "params_recvcard_cap")
          || !RegChipModelPropertiesByDefBlock(model, script, "params_extendproperty"))
        return false;

      //注册其它块
      RegChipModelOtherProperties(model, script);
      // The false returned by RegChipModelOtherProperties when there are no extra blocks is
      // ignored, so a template with only the required blocks still succeeds; on every earlier
      // failure path chipModel stays null.
      chipModel = model;
      return true;
    }

    /// <summary>
    /// 注册芯片模型属性 接口方法
    /// </summary>
    /// <param name="chipModel"></param>
    /// <param name="script"></param>
    /// <param name="tagName">标记名称</param>
    /// <returns></returns>
    static bool RegChipModelPropertiesByDefBlock(ChipModel chipModel, DSLScript script, string tagName)
    {
      // The tag is checked first, as in ParseChipData, so a missing required block yields false
      // rather than an exception from FindBlock.
      if (!script.DefBlocks.Exists(x => x.Tag == tagName))
        return false;
      var defBlock = script.FindBlock(tagName) as DefBlock;
      // A fresh map replaces any earlier map stored under the same tag.
      chipModel.PropertyMapField[defBlock.Tag] = new PropertiesMap();
      foreach (var def in defBlock.Definitions)
      {
        // Each definition's items are converted with the "default" key; a repeated definition name
        // overwrites the earlier value.
        var value = ValueConvert.BuffersToDValue(def.Items.ToArray(), "default");
        chipModel.PropertyMapField[defBlock.Tag][def.Name] = value;
      }

      return true;
    }

    static bool RegChipModelOtherProperties(ChipModel chipModel, DSLScript script)
    {
      // The query is deferred and is evaluated twice, once by Any and once by foreach.
      var otherBlocks = script.DefBlocks.Where(x => !MustUseTags.Contains(x.Tag));
      if (!otherBlocks.Any())
      {
        return false;
      }

      foreach (var other in otherBlocks)
      {
        // As in the required-block path, a second block with the same tag replaces the first
        // block's map entirely.
        chipModel.PropertyMapField[other.Tag] = new PropertiesMap();
        foreach (var def in other.Definitions)
        {
          var value = ValueConvert.BuffersToDValue(def.Items.ToArray(), "default");
          chipModel.PropertyMapField[other.Tag][def.Name] = value;
        }
      }

      return true;
    }

    static bool LoadChipRegistersConfigByFileName(string fileName, ChipModel chipModel)
    {
      // Loads a register file from a path for LoadChipModelFromFile; FromFile uses the path as the
      // script name.
      var chipConfig = new ChipRegistersConfig();
      var infosMap = chipModel.PropertyMapField["infos_base"];

      //获得寄存器数量
      var registerCount = (int)infosMap.Get<DValue>("RegistersAmount").Value;
      chipConfig.InitRegisters(registerCount);

      if (chipConfig.FromFile(fileName))
      {
        //加载到指定的芯片模型
        if (DefaultConfigs.LoadChipModelDefaultRegisters(chipModel, chipConfig))
        {
          DataContainer.RegistChipRegisterConfig(chipModel.Header.Id, chipModel.Header.Version, chipConfig);
          return true;
        }
      }
      return false;
    }

    ///<summary>
    /// 解析芯片头部
    /// </summary>
    /// <param name="configLines">头部配置行</param>
    /// <returns></returns>
    static ChipHeader ParseChipHeader(IEnumerable<DefinitionLine> configLines)
    {
      // Definitions absent from the header keep these defaults (empty strings, id 0); unknown
      // names are ignored, a repeated name keeps its last value, and only the first item of each
      // line is read.
      var chipName = string.Empty;
      var chipId = 0;
      var chipVersion = string.Empty;
      var chipDesc = string.Empty;
      var chipComments = string.Empty;
      foreach (var definition in configLines)
      {
        switch (definition.Name)
        {
          case "Name":
            chipName = definition.Items[0];
            break;
          case "ChipId":
            // ChipId is parsed as a hexadecimal string through ValueConvert.HexStringToInt.
            chipId = ValueConvert.HexStringToInt(definition.Items[0]);
            break;
          case "Version":
            chipVersion = definition.Items[0];
            break;
          case "Desc":
            chipDesc = definition.Items[0];
            break;
          case "Comments":
            chipComments = definition.Items[0];
            break;
        }
      }

      return new ChipHeader(chipName, chipId, chipVersion, chipDesc, chipComments);
    }
  }
}
