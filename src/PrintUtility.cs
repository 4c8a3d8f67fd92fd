using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.ServerRuntime.View;
using MELRILIX.Tax.Library.ViewMeta;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Melrilix.Pfx.Fam.DataContracts;
using System.Xml.Serialization;
using MELRILIX.Print.Core;

namespace MELRILIX.Print.Printing.Classes
{
    public class PrintUtility
    {
        private const byte FormatTaxpayerIdentificationNumber = 16;
        private const byte FormatAntiFirst = 35;
        private const byte FormatAntiLast = 37;
        private const byte FormatUppercaseAlpha = 48;

        private IReturn m_iReturn;

        public PrintUtility(IReturn ret, int year, string country, string producttype)
        {
            m_iReturn = ret;
        }

        /// <summary>
        /// Maps format 16 and formats 35 to 37 onto format 48; every other code is passed through
        /// unchanged.
        /// </summary>
        public byte GetDataFormatterSupportedType(byte formatType)
        {
            byte formatterType = 0;
            if (formatType == FormatTaxpayerIdentificationNumber || (formatType >= FormatAntiFirst && formatType <= FormatAntiLast))
                formatterType = FormatUppercaseAlpha;
            else
                formatterType = formatType;
            return formatterType;
        }

        /// <summary>
        /// Converts the Ascii byte array to string
        /// </summary>
        /// <param name="inbyte">input byte array</param>
        /// <param name="start">start position</param>
        /// <param name="len">byte array length to convert</param>
        public static string ConvertAscii2String(byte[] inbyte, int start, int len)
        {
            // Bytes above 127 decode to '?' under ASCII; the range start..start+len must lie
            // inside inbyte or GetCharCount throws.
            System.Text.Encoding enc = System.Text.Encoding.ASCII;
            char[] chars = new char[enc.GetCharCount(inbyte, start, len)];
            enc.GetChars(inbyte, start, len, chars, 0);
            return new string(chars);
        }

        /// <summary>
        /// Creates a FixedFormFieldControlBlock struct from the correct bytes specified by startpos
        /// </summary>
        /// <param name="bytes">bytearray</param>
        /// <param name="startpos">startpos of the struct</param>
        /// <returns>FixedFormFieldControlBlock</returns>    
        public static FixedFormFieldControlBlock GetFixedFormFieldControlblock(byte[] bytes, int startpos)
        {
            // Layout: 0 Format, 1 Uppercase, 2-3 Form, 4-5 Field, 6-7 Index, 8 Ndec, 9 Len, 10
            // Col; bytes must hold startpos+10.
            FixedFormFieldControlBlock ffcb = new FixedFormFieldControlBlock();

            ffcb.Format = bytes[startpos];
            ffcb.Uppercase = bytes[startpos + 1];
            ffcb.Form = BitConverter.ToUInt16(bytes, startpos + 2);
            ffcb.Field = BitConverter.ToUInt16(bytes, startpos + 4);
            ffcb.Index = BitConverter.ToUInt16(bytes, startpos + 6);
            ffcb.Ndec = bytes[startpos + 8];
            ffcb.Len = bytes[startpos + 9];
            ffcb.Col = bytes[startpos + 10];

            return ffcb;
        }
        /// <summary>
        /// Creates a FixedParameterControlBlock struct from bytes specified by startPos
        /// </summary>
        /// <param name="bytes">bytearray</param>
        /// <param name="startPos">startpos of the struct</param>
        /// <returns>FixedParameterControlBlock</returns>
        public static FixedParameterControlBlock GetFixedParameterControlblock(byte[] bytes, int startPos)
        {
            FixedParameterControlBlock fpcb = new FixedParameterControlBlock();
            // Layout: 0 Format, 1 Ndec, 2 Col, 3 Len; bytes must hold startPos+3.
            fpcb.Format = bytes[startPos];
            fpcb.Ndec = bytes[startPos + 1];
            fpcb.Col = bytes[startPos + 2];
            fpcb.Len = bytes[startPos + 3];
            return fpcb;
        }
        /// <summary>
        /// Converts a param to Trans struct
        /// </summary>
        /// <param name="param">param value to convert</param>
        /// <returns>Trans struct</returns>
        public static Trans GetTransStructFromParam(double param)
        {
            // The double is only a carrier for 8 raw bytes: low 4 give TransSeq, high 4 give
            // Occurrence, in machine byte order.
            byte[] curTransDataBytes = BitConverter.GetBytes(param);
            Trans curData = new Trans();
            curData.TransSeq = BitConverter.ToUInt32(curTransDataBytes, 0);
            curData.Occurrence = BitConverter.ToUInt32(curTransDataBytes, 4);
            return curData;
        }

        /// <summary>
        /// Converts a form number to form name
        /// </summary>
        /// <param name="formnumber"> form number to convert</param>
        /// <returns>fx convention formNameString</returns>
        public string ConvertFormNameFromFormNumber(UInt16 formnumber)
        {
            // Throws InvalidCastException if the "AliasMap" property is not an
            // IAliasFormNumberMapper.
            return ((IAliasFormNumberMapper)m_iReturn.GetTaxSystem().TaxSystemInfo.GetNamedProperty("AliasMap")).GetFormName(formnumber);
        }

        /// <summary>
        /// Determines whther the form specified is a repeating form in the tax return
        /// </summary>
        /// <returns>True or False</returns>
        public bool IsFormRepeating(UInt16 formNumber)
        {
            // When the tax system is not a TaxSystem the form is reported as non-repeating.
            TaxSystem tsys = m_iReturn.GetTaxSystem() as TaxSystem;
            bool isFormRepeating = false;
            if (tsys != null)
            {
                isFormRepeating = tsys.GetForm(formNumber).Repeating;
            }
            return isFormRepeating;
        }

        /// <summary>
        /// Retreives field index from form the boxnumber specified
        /// </summary>
        /// <param name="AliasFormName">Name of the form</param>
        /// <param name="boxnumber">Boxnumber (integer only)</param>
        /// <returns>Field index for the boxnumber specified</returns>
        public Int16 GetFieldIndexFromBoxNumber(string AliasFormName, Int16 boxnumber)
        {
            // -1 is returned when no binder field carries the box number; the first match wins.
            Int16 fieldIndex = -1;
            IViewMeta viewmeta = ((IViewMetaProvider)m_iReturn.GetTaxSystem().TaxSystemInfo.GetNamedProperty("ViewMeta")).GetViewMeta(AliasFormName);
            int cnt = viewmeta.BinderFields.Length;

            for (int i = 0; i < cnt; i++)
            {
                if (viewmeta.BinderFields[i].BoxNumber == boxnumber)
                {
                    // Convert.ToInt16 throws OverflowException if the index exceeds Int16 range.
                    fieldIndex = Convert.ToInt16(viewmeta.BinderFields[i].Index);
                    break;
                }
            }
            return fieldIndex;
        }

        public static UInt16 GetTypeCodedIndex(ITaxSystemInfo taxSystemInfo, UInt16 formNumber, UInt16 fieldOffset, bool isString)
        {
            IFieldMetaManager fieldmetamgr = taxSystemInfo.GetNamedProperty("FieldMeta") as IFieldMetaManager;
            IFieldMeta fieldmeta = fieldmetamgr.GetFieldMeta(formNumber);
            return fieldmeta.GetFieldTypeCodedIndex(fieldOffset, isString);
        }

        /// <summary>
        /// Retreives the Absolute box number of a repeating Collection form when given the form number, reference box number, form occurence and the viewform sheet.
        /// In a non repeating collection the occurence parameter is not used. However it is best to pass the relative formoccurence
        /// </summary>        
        public FormInstanceInfo GetAbsoluteBoxNumber(UInt16 formnumber, Int16 boxnumberRef, UInt32 diagFormOcc, int viewFormSheet)
        {
            string aliasFormName = ConvertFormNameFromFormNumber(formnumber);
            IViewMeta viewmeta = ((IViewMetaProvider)m_iReturn.GetTaxSystem().TaxSystemInfo.GetNamedProperty("ViewMeta")).GetViewMeta(aliasFormName);
            // The binder is fetched inside a using block, so it is used after the helper is
            // disposed.
            IViewBinder2 viewBinder = null;
            FormInstanceInfo fi = new FormInstanceInfo();

            fi.FormName = aliasFormName;
            fi.Form = formnumber;
            fi.AliasFormName = string.Empty;
            fi.AliasFormNumber = 0;

            using (FormHelper fhelper = new FormHelper(m_iReturn))
            {
                viewBinder = fhelper.GetFormViewBinder(aliasFormName, false);
            }

            // viewmeta is dereferenced here before the null check below.
            int cnt = viewmeta.BinderFields.Length;
            int collid = 0;
            UInt16 typeCodedIndex = 0;
            bool found = false;

            if (viewBinder != null && viewmeta != null)
            {
                // If boxnumberRef matches no field, begin stays 0 and typeCodedIndex and collid stay 0, so
                // the scan starts at the first field.
                int begin = 0;
                for (int i = 0; i < cnt; i++)
                {
                    if (viewmeta.BinderFields[i].BoxNumber == boxnumberRef)
                    {
                        typeCodedIndex = viewmeta.BinderFields[i].TypeCodedIndex;
                        collid = viewmeta.BinderFields[i].LinkCollection;
                        begin = i;
                        break;
                    }
                }
                bool keepSearching = true;
                uint[] numberofEntities = viewBinder.GetEntities();
                // From the reference box onward, each field of the same type and collection is
                // tried against every entity until one reports diagFormOcc.
                for (int i = begin; i < cnt; i++)
                {
                    if (viewmeta.BinderFields[i].TypeCodedIndex == typeCodedIndex && viewmeta.BinderFields[i].LinkCollection == collid)
                    {
                        foreach (uint ent in numberofEntities)
                        {
                            // SetCurrent moves the binder's cursor, so sheet and entity below are
                            // read from the matching entity and sheet.
                            viewBinder.SetCurrent(ent, viewFormSheet);
                            uint formocc = viewBinder.GetLinkFormOcc(viewmeta.BinderFields[i].Index);

                            if (formocc == diagFormOcc)
                            {
                                fi.Box = Convert.ToInt16(viewmeta.BinderFields[i].BoxNumber);
                                fi.Sheet = viewBinder.GetCurrentSheet();
                                fi.Entity = viewBinder.GetCurrentEntity();
                                keepSearching = false;
                                found = true;
                                break;
                            }
                        }
                    }
                    // keepSearching only turns false on a match, so this ends the outer scan right after
                    // the inner break.
                    if (keepSearching == false)
                        break;
                }
                if (!found)
                {
                    // Didn't find it so we used the passed in values
                    fi.Box = boxnumberRef;
                    fi.Sheet = viewFormSheet;
                    fi.Entity = 1;
                }
            }
            return fi;
        }

        /// <summary>
        /// False when the "ViewBinder" property is not an IViewBinderProvider.
        /// </summary>
        public bool IsFieldHasData(UInt16 formnumber, Int16 boxnumber)
        {
            bool returnVal = false;
            IViewBinderProvider viewbinderprovider = m_iReturn.GetTaxSystem().TaxSystemInfo.GetNamedProperty("ViewBinder") as IViewBinderProvider;
            if (viewbinderprovider != null)
            {
                string aliasFormName = ConvertFormNameFromFormNumber(formnumber);
                List<Int16> listIndex = new List<short>();
                // A box that is not found adds index -1 to the query.
                listIndex.Add(GetFieldIndexFromBoxNumber(aliasFormName, boxnumber));
                returnVal = viewbinderprovider.GetViewBinder(aliasFormName, m_iReturn).HasData(listIndex);
            }
            return returnVal;
        }

        public byte GetFxFormType(UInt16 formNumber)
        {
            TaxSystem tsys = m_iReturn.GetTaxSystem() as TaxSystem;
            byte fxFormType = 0;
            if (tsys != null)
            {
                // Installed forms read the type from the tax system; others fall back to the view
                // meta FxType, and 0 means undetermined.
                if (tsys.FormInstalled(formNumber))
                {
                    fxFormType = tsys.GetFxFormType(formNumber);
                }
                else
                {
                    string aliasFormName = ConvertFormNameFromFormNumber(formNumber);
                    IViewBinderProvider viewbinderprovider = m_iReturn.GetTaxSystem().TaxSystemInfo.GetNamedProperty("ViewBinder") as IViewBinderProvider;
                    if (viewbinderprovider != null)
                    {
                        // Convert.ToByte throws if FxType falls outside 0 to 255.
                        fxFormType = Convert.ToByte(viewbinderprovider.GetViewBinder(aliasFormName, m_iReturn).GetViewMeta().FxType);
                    }
                }
            }
            return fxFormType;
        }

        /// <summary>
        /// Letters follow the CMUPPERCASE option when set, matched to "Y" ignoring case; a blank
        /// option falls back to the federal election form flag. Non-letters use the election form
        /// check or the _curUpper system variable.
        /// </summary>
        public bool IsUpperCase(bool isLetter, bool isFederalElectionForm = false)
        {
            // With no return loaded nothing prints in uppercase.
            if (m_iReturn == null)
            {
                return false;
            }

            if (isLetter)
            {
                if (m_iReturn.MiscellaneousOptions == null)
                {
                    return false;
                }

                string letterUpper = m_iReturn.MiscellaneousOptions.GetValue("CMUPPERCASE");

                if (!string.IsNullOrWhiteSpace(letterUpper))
                {
                    return (string.Compare(letterUpper, "Y", true) == 0);
                }
                else
                {
                    return (isFederalElectionForm && CanPrintUpperCaseForFederalElectionForm());
                }
            }
            else if (isFederalElectionForm)
            {
                return CanPrintUpperCaseForFederalElectionForm();
            }
            else
            {
                return Convert.ToBoolean(m_iReturn.SysVars._curUpper);
            }
        }

        private bool CanPrintUpperCaseForFederalElectionForm()
        {
            CDSData data = new CDSData((Return)m_iReturn);
            string strUpper = data.GetField(m_iReturn, 22462, "UPPERCS");
            // Only an exact uppercase "X" counts; lowercase "x" is false.
            return !string.IsNullOrWhiteSpace(strUpper) && strUpper.Equals("X");
        }

        /// <summary>
        /// Converts a set of "===" char to dotted characters  "..."
        /// </summary>
        /// <param name="inputContent">string containgin the characters to be converted</param>
        /// <returns>convereted string</returns>
        public static string ConvertLineChars(Char convertFromChar, Char convertToChar, string inputContent)
        {
            StringBuilder processedSbr = null;
            // inputContent must not be null. A conversion only starts once three consecutive
            // convertFromChar occur.
            if (inputContent.IndexOf(convertFromChar) >= 0)
            {                
                string eqSignStr = string.Empty;
                eqSignStr = String.Format("{0}{0}{0}", convertFromChar);
                int eqSignStrIndex = inputContent.IndexOf(eqSignStr);
                if (eqSignStrIndex >= 0)
                {
                    processedSbr = new StringBuilder(inputContent);
                    int processedSbrLength = processedSbr.Length;
                    // From the first triple onward every convertFromChar is converted, including
                    // isolated ones: with '=' to '.', "a=b===c=" gives "a=b....c.". Characters
                    // before the triple stay.
                    for (int currentIndex = eqSignStrIndex; currentIndex < processedSbrLength; currentIndex++)
                    {
                        //read till end of string and convert all instances of "="
                        if (processedSbr[currentIndex] == convertFromChar)
                        {
                            // Replacement is one for one, so the length and loop bound stay fixed.
                            processedSbr.Replace(convertFromChar, convertToChar, currentIndex, 1);
                        }
                    }
                    return processedSbr.ToString();
                }
                else
                {
                    return inputContent;
                }
            }
            else
            {
                return inputContent;
            }
        }

        /// <summary>
        /// Function to move the items in the PlineList
        /// </summary>
        /// <param name="list">The list to which the item is to be moved</param>
        /// <param name="oldIndex">The old index of the item to be moved</param>
        /// <param name="newIndex">The new index of the item to be moved</param>
        public static void Move<T>(List<T> list, int oldIndex, int newIndex)
        {
            if (list == null)
                return;

            if (oldIndex < 0 || newIndex < 0)
                return;

            if (Math.Max(oldIndex, newIndex) >= list.Count)
                return;

            if (oldIndex == newIndex)
                return;

            // Move: list [A,B,C] with oldIndex 0 and newIndex 2 becomes [B,C,A].
            T item = list[oldIndex];
            list.RemoveAt(oldIndex);
            list.Insert(newIndex, item);
        }
    }
}
