/*
 * Builds a single import file that loads every .js, .css or .php file found under a source tree,
 * ordered by a priority read from each file's text. Main takes NAME:value arguments, or a built-in
 * stub set when none are given, and _ParseArgs stores the command and parameters in static fields.
 * _RunCMD then validates the command, and _RunCMDCreateImportFiles maps it to a file extension.
 * _CreateImportFiles lists matching files recursively, reads each one, extracts its
 * IMPORT_PRIORITY marker, sorts by priority and writes one loader line per file to OUT_DIRECTORY +
 * OUT_FILE. The static fields are filled once per run, so _ParseArgs must run before _RunCMD.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Importer {
  class Program {
    #region members [constants]
    public const string CMD_CREATE_JS_CLASSES_IMPORT_FILE = "CREATE_JS_CLASSES_IMPORT_FILE";
    public const string CMD_CREATE_CSS_CLASSES_IMPORT_FILE = "CREATE_CSS_CLASSES_IMPORT_FILE";
    public const string CMD_CREATE_PHP_CLASSES_IMPORT_FILE = "CREATE_PHP_CLASSES_IMPORT_FILE";

    public const string OUT_DIRECTORY = "OUT_DIRECTORY";
    public const string OUT_FILE = "OUT_FILE";

    public const string SOURCE_DIRECTORY = "SOURCE_DIRECTORY";
    public const string AUX_SOURCE_DIRECTORY = "AUX_SOURCE_DIRECTORY";

    private const string _VERSION = "2017.10.29";
    #endregion


    #region members [static fields]
    /// <summary>
    /// Holds the single CMD value; it stays empty until a CMD arg arrives, which is what lets
    /// _ParseArgs detect a second CMD.
    /// </summary>
    private static string _fCMD_str = string.Empty;
    /// <summary>
    /// Maps each accepted parameter name to its value; a name may appear only once per run.
    /// </summary>
    private static Dictionary<string, string> _fCMDParams_str_str_d = new Dictionary<string, string>();

    private static string _FILES_TYPE_PHP = "php";
    private static string _FILES_TYPE_CSS = "css";
    private static string _FILES_TYPE_JS = "js";
    #endregion


    #region members [structures]
    /// <summary>
    /// Pairs a source file path with the priority parsed from its content, so files can be sorted
    /// before output.
    /// </summary>
    public struct SFileData {
      public string fFileName_str;
      public int fFilePriority_int;

      public SFileData(string aFileName_str, int aFilePriority_int) {
        fFileName_str = aFileName_str;
        fFilePriority_int = aFilePriority_int;
      }
    }
    #endregion


    #region members [comparers]
    /// <summary>
    /// Orders SFileData by descending priority, so the higher number comes first: priorities 5, -2
    /// and 10 sort to 10, 5, -2. Equal priorities compare as 0, and because ArrayList.Sort is not
    /// stable, such files keep no guaranteed order among themselves.
    /// </summary>
    private class CFileDataComparer : IComparer {
      int IComparer.Compare(object a1_obj, object a2_obj) {
        SFileData lFileData1_SFileData = (SFileData)a1_obj;
        SFileData lFileData2_SFileData = (SFileData)a2_obj;

        if(lFileData1_SFileData.fFilePriority_int == lFileData2_SFileData.fFilePriority_int) {
          return 0;
        }

        return lFileData1_SFileData.fFilePriority_int < lFileData2_SFileData.fFilePriority_int ?
          1 : -1;
      }
    }
    #endregion


    static void Main(string[] aArgs_str_arr) {
      try {
        Console.WriteLine("Importer version: " + _VERSION);

        // With no arguments the tool runs against a fixed argument set, and a warning is printed
        // before and after the run.
        bool lSTUBMode_bln = aArgs_str_arr.Length <= 0;

        if(lSTUBMode_bln) {
          Console.WriteLine("\r\n*** WARNING: STUB MODE ***");

          aArgs_str_arr = new string[] {
            "CMD:CREATE_JS_CLASSES_IMPORT_FILE",

            "OUT_DIRECTORY:.\\",
            "OUT_FILE:common_import.js",

            "SOURCE_DIRECTORY:_source\\js",
            "AUX_SOURCE_DIRECTORY:_source\\js",
          };
        }

        _ParseArgs(aArgs_str_arr);

        _RunCMD();

        Console.WriteLine("\r\nImporter execution completed.");
        
        if(lSTUBMode_bln) {
          Console.WriteLine("\r\n*** WARNING: STUB MODE ***");
        }
      } catch(Exception lException_ecx) {
        // Any failure in parsing, file access or priority conversion ends the run here, with the
        // exception text printed instead of a crash.
        Console.WriteLine("\r\nImporter execution failed: " + lException_ecx);
      }

      // Waits for Enter on both the success and failure paths, so the console output stays
      // visible.
      Console.ReadLine();
    }


    private static void _ParseArgs(string[] aArgs_str_arr) {
      char[] lSeparator_chr_arr = new char[1] { ':' };
      string[] lSplitted_str_arr;
      string lName_str;
      string lValue_str;

      foreach(string aArg_str in aArgs_str_arr) {
        // Splitting with a count of 2 keeps any later colons in the value, so
        // "OUT_DIRECTORY:C:\out\" yields the name OUT_DIRECTORY and the value "C:\out\".
        lSplitted_str_arr = aArg_str.Split(lSeparator_chr_arr, 2);

        lName_str = lSplitted_str_arr[0];
        lValue_str = lSplitted_str_arr[1];

        if(lName_str == "CMD") {
          if(_fCMD_str != string.Empty) {
            throw new Exception("Only one CMD can be defined!");
          }

          _fCMD_str = lValue_str;
        } else if(lName_str == OUT_DIRECTORY ||
                  lName_str == OUT_FILE ||
                  lName_str == SOURCE_DIRECTORY ||
                  lName_str == AUX_SOURCE_DIRECTORY) {
          if(_fCMDParams_str_str_d.ContainsKey(lName_str)) {
            throw new Exception("Arg name already defined: " + lName_str);
          }

          _fCMDParams_str_str_d.Add(lName_str, lValue_str);
        } else {
          // Names are compared case-sensitively, so a lowercase "cmd" ends up here.
          throw new Exception("Invalid arg name: " + lName_str);
        }
      }

      Console.WriteLine("CMD: " + _fCMD_str);
    }


    private static void _RunCMD() {
      // An empty CMD is rejected as well, which happens when no CMD arg was passed.
      if(_fCMD_str != CMD_CREATE_JS_CLASSES_IMPORT_FILE &&
         _fCMD_str != CMD_CREATE_CSS_CLASSES_IMPORT_FILE &&
         _fCMD_str != CMD_CREATE_PHP_CLASSES_IMPORT_FILE) {
        throw new Exception("Invalid CMD: " + _fCMD_str);
      }

      _RunCMDCreateImportFiles();
    }


    private static void _RunCMDCreateImportFiles() {
      string lFileType_str = string.Empty;

      if(_fCMD_str == CMD_CREATE_JS_CLASSES_IMPORT_FILE) {
        lFileType_str = _FILES_TYPE_JS;
      } else if(_fCMD_str == CMD_CREATE_CSS_CLASSES_IMPORT_FILE) {
        lFileType_str = _FILES_TYPE_CSS;
      } else {
        // _RunCMD has already limited the command to three values, so this final branch is the PHP
        // case.
        lFileType_str = _FILES_TYPE_PHP;
      }

      _CreateImportFiles(lFileType_str);
    }


    private static void _CreateImportFiles(string aFilesType_str) {
      // All four parameters are required; if any one is missing, the run aborts before any file is
      // read.
      if(!(_fCMDParams_str_str_d.ContainsKey(OUT_DIRECTORY) &&
          _fCMDParams_str_str_d.ContainsKey(OUT_FILE) &&
          _fCMDParams_str_str_d.ContainsKey(SOURCE_DIRECTORY) &&
          _fCMDParams_str_str_d.ContainsKey(AUX_SOURCE_DIRECTORY))) {
        throw new Exception("ILE!");
      }

      string lOutDirectory_str = _fCMDParams_str_str_d[OUT_DIRECTORY];
      string lOutFile_str = _fCMDParams_str_str_d[OUT_FILE];

      string lSourceDirectory_str = _fCMDParams_str_str_d[SOURCE_DIRECTORY];
      string lAuxSourceDirectory_str = _fCMDParams_str_str_d[AUX_SOURCE_DIRECTORY];

      // The pattern becomes, for example, "*.js", and subdirectories are searched too.
      ArrayList lFilesNames_str_arrl = _GetAllFileNames(lSourceDirectory_str, "*." + aFilesType_str);
      ArrayList lFilesSortedData_sfds_arrl = new ArrayList();
      string lFileName_str;
      string lFileContent_str;
      int lFilesCount_int = lFilesNames_str_arrl.Count;
      int lFileImportPriority_int;

      for(int lIdx_int = 0; lIdx_int < lFilesCount_int; lIdx_int++) {
        lFileName_str = lFilesNames_str_arrl[lIdx_int] as string;

        lFileContent_str = _GetFileContent(lFileName_str);

        // A file without an IMPORT_PRIORITY marker gets priority 0.
        lFileImportPriority_int = _GetFileImportPriority(lFileContent_str, @"IMPORT_PRIORITY:[-0-9]+", 0);

        // A file whose parsed priority is exactly 1000 is left out of the import file.
        if(lFileImportPriority_int != 1000) {
          lFilesSortedData_sfds_arrl.Add(new SFileData(lFileName_str, lFileImportPriority_int));
        }
      }

      lFilesSortedData_sfds_arrl.Sort(new CFileDataComparer());

      string lContentToSave_str = string.Empty;
      int lFilesWithImportPriorityCount_int = lFilesSortedData_sfds_arrl.Count;
      SFileData lSortedFileData_sfd;

      for(int lIdx_int = 0; lIdx_int < lFilesWithImportPriorityCount_int; lIdx_int++) {
        lSortedFileData_sfd = (SFileData)lFilesSortedData_sfds_arrl[lIdx_int];

        lFileName_str = lSortedFileData_sfd.fFileName_str;

        if(aFilesType_str == _FILES_TYPE_JS) {
          lFileName_str = lFileName_str.Replace(lSourceDirectory_str, "");
          lFileName_str = lAuxSourceDirectory_str + lFileName_str;
          lFileName_str = lFileName_str.Replace("\\", "/");

          lContentToSave_str += "document.write('<script src=\"" + lFileName_str + "\" type=\"text/javascript\"></script>');\r\n";
        } else if(aFilesType_str == _FILES_TYPE_CSS) {
          lFileName_str = lFileName_str.Replace(lSourceDirectory_str, "");
          lFileName_str = lAuxSourceDirectory_str + lFileName_str;
          lFileName_str = lFileName_str.Replace("\\", "/");

          lContentToSave_str += "@import url(\"" + lFileName_str + "\");\r\n";
        } else if(aFilesType_str == _FILES_TYPE_PHP) {
          lFileName_str = lFileName_str.Replace(lSourceDirectory_str, "");
          lFileName_str = lAuxSourceDirectory_str + lFileName_str;
          lFileName_str = lFileName_str.Replace("\\", "/");

          // Each PHP line joins its path to a ROOT_PHP_DIRECTORY constant, which must be defined
          // wherever the generated file is loaded.
          lContentToSave_str += "require_once(ROOT_PHP_DIRECTORY. '" + lFileName_str + "');\r\n";
        } else {
          throw new Exception("Invalid files type: " + aFilesType_str);
        }
      }

      if(aFilesType_str == _FILES_TYPE_PHP) {
        // Only PHP output is wrapped in opening and closing PHP tags; JS and CSS lines are written
        // bare.
        lContentToSave_str = "<?php\r\n" + lContentToSave_str + "?>";
      }

      // The two values are joined without a separator, so OUT_DIRECTORY needs its trailing
      // backslash, as in the stub's ".\\".
      _SaveContentInFile(lContentToSave_str, lOutDirectory_str + lOutFile_str);
    }


    private static ArrayList _GetAllFileNames(string aRootDirectory_str, string aSearchingPattern_str) {
      Console.WriteLine("\r\nGet all files in root directory: [" + aRootDirectory_str + "] by pattern: [" + aSearchingPattern_str + "]...");

      Stopwatch lTimer_sw = new Stopwatch();
      lTimer_sw.Start();

      ArrayList lFileNames_str_arrl = new ArrayList();
      // GetFiles returns paths that start with the root as given, which is what lets the later
      // Replace of SOURCE_DIRECTORY strip that prefix.
      string[] lFilesNames_str_arr = Directory.GetFiles(aRootDirectory_str, aSearchingPattern_str, SearchOption.AllDirectories);

      foreach(string lFileName_str in lFilesNames_str_arr) {
        lFileNames_str_arrl.Add(lFileName_str);
      }

      lTimer_sw.Stop();

      Console.WriteLine("Time: " + lTimer_sw.ElapsedMilliseconds + " ms; Files count: " + lFileNames_str_arrl.Count);

      return lFileNames_str_arrl;
    }


    private static string _GetFileContent(string aFileName_str) {
      Console.WriteLine("\r\nGet file content: [" + aFileName_str + "]...");

      Stopwatch lTimer_sw = new Stopwatch();
      lTimer_sw.Start();

      if(!File.Exists(aFileName_str)) {
        Console.WriteLine("File not found: " + aFileName_str);
      }

      // Reads the whole file in one call into a buffer sized to its length, then decodes it as
      // UTF-8 below.
      FileStream lFileStream = new FileStream(aFileName_str, FileMode.Open, FileAccess.Read, FileShare.Read);
      byte[] lFileContent_byte_arr = new byte[lFileStream.Length];

      lFileStream.Read(lFileContent_byte_arr, 0, (int)lFileStream.Length);

      lFileStream.Close();

      string lResult_str = Encoding.UTF8.GetString(lFileContent_byte_arr);

      lTimer_sw.Stop();

      Console.WriteLine("Time: " + lTimer_sw.ElapsedMilliseconds + " ms");

      return lResult_str;
    }


    private static string _ConcatAllFileContentsInOne(ArrayList aFileNames_str_arrl) {
      Console.WriteLine("\r\nConcat all file contents in one...");

      Stopwatch lTimer_sw = new Stopwatch();
      lTimer_sw.Start();

      string lResult_str = string.Empty;
      int lFilesCount_int = aFileNames_str_arrl.Count;

      for(int lIdx_int = 0; lIdx_int < lFilesCount_int; lIdx_int++) {
        lResult_str += _GetFileContent(aFileNames_str_arrl[lIdx_int] as string);
      }

      lTimer_sw.Stop();

      Console.WriteLine("Time: " + lTimer_sw.ElapsedMilliseconds + " ms");

      return lResult_str;
    }


    private static void _SaveContentInFile(string aContent_str, string aFullFileName_str) {
      Console.WriteLine("\r\nSave content in file: [" + aFullFileName_str + "]...");

      Stopwatch lTimer_sw = new Stopwatch();
      lTimer_sw.Start();

      // FileMode.Create overwrites an existing output file, so the result reflects only this run.
      FileStream lFileStream = new FileStream(aFullFileName_str, FileMode.Create, FileAccess.Write, FileShare.Write);

      byte[] lBytes_byte_arr = Encoding.UTF8.GetBytes(aContent_str);

      lFileStream.Write(lBytes_byte_arr, 0, lBytes_byte_arr.Length);

      lFileStream.Close();

      lTimer_sw.Stop();

      Console.WriteLine("Time: " + lTimer_sw.ElapsedMilliseconds + " ms");
    }


    private static int _GetFileImportPriority(string aFileContent_str, string aSearchPattern_str, int aOptDefaultPriority_int = 0) {
      // Only the first marker in the content counts. For "IMPORT_PRIORITY:-5", the text after the
      // colon is "-5" and the method returns -5. A match such as "IMPORT_PRIORITY:--" makes
      // Convert.ToInt32 throw, which Main reports as a failed run.
      Match lMatch_mtch = Regex.Match(aFileContent_str, aSearchPattern_str);

      if(lMatch_mtch.Success) {
        char[] lSplitter_chr_arr = new char[1] { ':' };
        string[] lSplitRaw_str_arr = lMatch_mtch.Value.Split(lSplitter_chr_arr);

        return Convert.ToInt32(lSplitRaw_str_arr[1]);
      }

      return aOptDefaultPriority_int;
    }
  }
}
