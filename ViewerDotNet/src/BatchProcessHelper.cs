/*
 * Turns the command line into a batch job: a flag of -batch, -b or --batch, then one .ifc file or
 * a folder, then an optional output name with or without an -o switch. ProcessArgs fills the list
 * of input files and the target .bmx path, and returns a result code. The caller must check that
 * code before reading the list and path through GetIFCsToProcess and GetBimxToSave, which return
 * null until a parse succeeds. An output name that is not absolute is placed in the input file's
 * folder or in the given folder, and "output.bmx" in that folder is the fallback name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ViewerDotNet
{
    internal class BatchProcessHelper
    {
        /// <summary>
        /// Result of ProcessArgs; the two IMPORT values differ only in whether more than one input
        /// file was collected, and the last two are parse failures.
        /// </summary>
        public enum CommandLineArgsProcessingResult
        {
            NO_BATCH_PROCESSING,
            IMPORT_FILE_SAVE_BMX,
            IMPORT_FILES_SAVE_BMX,
            WRONG_SYNTAX_OR_MISSING_ARGS,
            NO_IFC_FILES_IN_FOLDER
        }
        /// <summary>
        /// Input file paths; null until ProcessArgs accepts a file or finds at least one in a
        /// folder.
        /// </summary>
        private List<string> _ifcsToProcess;
        /// <summary>
        /// Target .bmx path; every successful parse sets it.
        /// </summary>
        private string _bimxToSave;

        /// <summary>
        /// Reads the arguments in order: flag, input, optional -o switch, optional output name;
        /// anything after the output name is ignored. Example: "-b D:\p\wall.ifc -o out" gives one
        /// input, dirPath "D:\p", output "D:\p/out.bmx" and IMPORT_FILE_SAVE_BMX.
        /// </summary>
        public CommandLineArgsProcessingResult ProcessArgs(string[] args)
        {
            if (args == null)
            {
                return CommandLineArgsProcessingResult.NO_BATCH_PROCESSING;
            }
            if (args.Length < 1)
            {
                return CommandLineArgsProcessingResult.NO_BATCH_PROCESSING;
            }
            // The flag comparison is exact and case-sensitive; anything else in first position
            // means the program starts normally.
            if ((args[0] == "-batch") || (args[0] == "-b") || (args[0] == "--batch"))
            {
                //batch processing...
                int index = 0;
                string dirPath = null;

                if (args.Length > 1)
                {
                    // A file path is checked before a folder path; the extension must be exactly
                    // ".ifc" or ".IFC", so a name ending in ".Ifc" gives
                    // WRONG_SYNTAX_OR_MISSING_ARGS.
                    if (File.Exists(args[1]))
                    {
                        string ext = Path.GetExtension(args[1]);
                        if (string.IsNullOrEmpty(ext))
                        {
                            return CommandLineArgsProcessingResult.WRONG_SYNTAX_OR_MISSING_ARGS;
                        }
                        if ((ext == ".ifc") || (ext == ".IFC"))
                        {
                            _ifcsToProcess = new List<string>();
                            _ifcsToProcess.Add(args[1]);
                        }
                        else
                        {
                            return CommandLineArgsProcessingResult.WRONG_SYNTAX_OR_MISSING_ARGS;
                        }
                        index = 2;
                        // The full path resolves a relative input name, so the default output
                        // lands beside the input file.
                        dirPath = Path.GetDirectoryName(Path.GetFullPath(args[1]));
                    }
                    else if (Directory.Exists(args[1]))
                    {
                        int ifcFilesAdded = 0;

                        // The search recurses into all subfolders, and the list is created on the
                        // first match.
                        foreach (string fileFullPath in Directory.GetFiles(args[1], "*.ifc", System.IO.SearchOption.AllDirectories))
                        {
                            if (_ifcsToProcess == null)
                            {
                                _ifcsToProcess = new List<string>();
                            }
                            _ifcsToProcess.Add(fileFullPath);
                            ifcFilesAdded++;
                        }
                        // With no match the list can still be null, and this early return keeps
                        // that null away from the output checks below.
                        if (ifcFilesAdded < 1)
                        {
                            return CommandLineArgsProcessingResult.NO_IFC_FILES_IN_FOLDER;
                        }
                        index = 2;
                        // The folder argument is kept as typed, so a relative folder gives a
                        // relative output path.
                        dirPath = args[1];
                    }
                    else
                    {
                        return CommandLineArgsProcessingResult.WRONG_SYNTAX_OR_MISSING_ARGS;
                    }

                    //now check if we have a optional output file at index position
                    if (args.Length == index)
                    {
                        //no more args given, use default bmx output file name
                        _bimxToSave = dirPath + "/output.bmx";
                        if (_ifcsToProcess.Count > 1)
                        {
                            return CommandLineArgsProcessingResult.IMPORT_FILES_SAVE_BMX;
                        }
                        else
                        {
                            return CommandLineArgsProcessingResult.IMPORT_FILE_SAVE_BMX;
                        }
                    }
                    else if (args.Length > index)
                    {
                        // The switch is optional; without it the same position is read as the
                        // output name. If the switch is the last argument, the final else branch
                        // falls back to output.bmx.
                        if ((args[index] == "-o") || (args[index] == "-O") || (args[index] == "-output") || (args[index] == "--output"))
                        {
                            index++;
                        }
                    }
                    //check next arg
                    if (args.Length > index)
                    {
                        // A ":\\" anywhere in the name marks it as an absolute Windows path, which
                        // is used without dirPath in front.
                        if (args[index].Contains(":\\"))
                        {
                            //we have full path to save to
                            string ext = Path.GetExtension(args[index]);
                            // A name with no extension gets ".bmx" appended.
                            if (string.IsNullOrEmpty(ext))
                            {
                                _bimxToSave = args[index] + ".bmx";
                            }
                            else
                            {
                                if ((ext == ".bmx") || (ext == ".BMX"))
                                {
                                    _bimxToSave = args[index];
                                }
                                else
                                {
                                    // Any other extension is ignored and the default name in
                                    // dirPath is used instead, with no error code.
                                    _bimxToSave = dirPath + "/output.bmx";
                                }
                            }
                        }
                        else
                        {
                            //we have local dir to save to
                            string ext = Path.GetExtension(args[index]);
                            // Example: input folder "C:\m" with output "plans" gives
                            // "C:\m/plans.bmx", while "plans.txt" gives "C:\m/output.bmx".
                            if (string.IsNullOrEmpty(ext))
                            {
                                //we hav a file name to save to
                                _bimxToSave = dirPath + "/" + args[index] + ".bmx";
                            }
                            else
                            {
                                if ((ext == ".bmx") || (ext == ".BMX"))
                                {
                                    _bimxToSave = dirPath + "/" + args[index];
                                }
                                else
                                {
                                    _bimxToSave = dirPath + "/output.bmx";
                                }
                            }
                        }
                        // The result code reports only how many inputs there are; the output path
                        // is read separately.
                        if (_ifcsToProcess.Count > 1)
                        {
                            return CommandLineArgsProcessingResult.IMPORT_FILES_SAVE_BMX;
                        }
                        else
                        {
                            return CommandLineArgsProcessingResult.IMPORT_FILE_SAVE_BMX;
                        }
                    }
                    else
                    {
                        _bimxToSave = dirPath + "/output.bmx";
                        if (_ifcsToProcess.Count > 1)
                        {
                            return CommandLineArgsProcessingResult.IMPORT_FILES_SAVE_BMX;
                        }
                        else
                        {
                            return CommandLineArgsProcessingResult.IMPORT_FILE_SAVE_BMX;
                        }
                    }
                }
                else
                {
                    // The batch flag alone, with nothing after it, is a syntax error.
                    return CommandLineArgsProcessingResult.WRONG_SYNTAX_OR_MISSING_ARGS;
                }
            }
            else
            {
                return CommandLineArgsProcessingResult.NO_BATCH_PROCESSING;
            }
        }

        /// <summary>
        /// True only after a parse that collected exactly one file; false before any parse or when
        /// there are several files.
        /// </summary>
        public bool isSingleInputFile()
        {
            if (_ifcsToProcess == null)
            {
                return false;
            }
            if (_ifcsToProcess.Count == 1)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the field itself, so changes made by the caller affect this helper's list.
        /// </summary>
        public List<string> GetIFCsToProcess()
        {
            return _ifcsToProcess;
        }
        public string GetBimxToSave()
        {
            return _bimxToSave;
        }

        /// <summary>
        /// Both fields start null, and the getters return that until ProcessArgs succeeds.
        /// </summary>
        public BatchProcessHelper()
        {
            _ifcsToProcess = null;
            _bimxToSave = null;
        }
    }
}
