using MELRILIX.Print.Core;
using MELRILIX.Print.Entities;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.Ui.Reports;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using MELRILIX.Print.DataAccess;
using MELRILIX.Tax.Library.Ui.CAF;

namespace MELRILIX.Print.Printing.Classes
{
	/// <summary>
	/// A skelton builder for document types to be derived
	/// </summary>
	[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "TODO: Review suppression.")]
	public abstract class DocumentBase
	{		
		#region Initialization

		int _year;
		string _country;
		string _productType;
		IReturn _return = null;
		
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "TODO: Review suppression.")]		
		protected DocumentBase(int year,string country, string productType, IReturn iReturn)
		{
			_year = year;
			_country = country;
			_productType = productType;
			_return = iReturn;
            // Clears every GSet on the return before init builds the PrintUtility, so later field
            // lookups start from an empty set state.
            GSetHelper gSetHelper = new GSetHelper();
            gSetHelper.ClearAllGSets(iReturn);
            // init is virtual and runs from the constructor, so an override runs before the
            // derived constructor body has set its own fields.
            init();
			
		}		

		/// <summary>
		/// Year of the tax return
		/// </summary>
		protected int Year
		{
			get
			{
				return _year;
			}
			set
			{
				_year = value;
			}
		}

		/// <summary>
		/// Country of the tax return
		/// </summary>
		protected string Country
		{
			get
			{
				return _country;
			}
			set
			{
				_country = value;
			}
		}

		/// <summary>
		/// Product type of the tax return
		/// </summary>
		protected string ProductType
		{
			get
			{
				return _productType;
			}
			set
			{
				_productType = value;
			}
		}

		
		protected IReturn Return
		{
			get
			{
				return _return;
			}
			set
			{
				_return = value;
			}
		}

		PrintUtility _printUtility;
		protected PrintUtility PrintUtility
		{
			get
			{
				return _printUtility;
			}
			set
			{
				_printUtility = value;
			}
		}

		DocumentHeader _headerContent;
		protected DocumentHeader HeaderContent
		{
			get
			{
				return _headerContent;
			}
			set
			{
				_headerContent = value;
			}
		}

		#endregion

		/// <summary>
		/// Print utility
		/// </summary>
		public virtual void init()
		{
            // Captures the return, year, country and product type as they are now; a later change
            // to the Year, Country, ProductType or Return property does not reach this
            // PrintUtility unless init runs again.
            _printUtility = new PrintUtility(_return, _year, _country, _productType);
		}

		#region Data Formatter
		
		/// <summary>
		/// Converts a interview or worksheet code
		/// </summary>
		/// <param name="interview">if true .. Translation is for interview code</param>
		/// <returns></returns>
		private string SetIVorWSCode(bool interview)
		{
			// The two five-character switch words; ProcessSpecialTildeSwitch strips the leading
			// space plus exactly five characters after a match, so these must stay that long.
			if (interview)
				return "iv on";
			else
				return "ws on";
		}
		/// <summary>
		/// Processes the special tilde switch of ~ WS ON or ~ IV ON
		/// </summary>
		/// <param name="interview">if false ... Process for WS ON</param>
		/// <param name="data">DiagnosticItem data to process</param>
		/// <returns></returns>
		private string ProcessSpecialTildeSwitch(bool interview, string data)
		{
			string spMarker = "~";
			char[] arrySpMarker = spMarker.ToCharArray();
			string processedData = string.Empty;

			// A space goes after every tilde first, so a segment that begins with the switch word
			// reads "~ iv on"; Split then drops the tilde and leaves " iv on...", whose leading
			// space is removed together with the switch word.
			data = data.Replace(spMarker, spMarker + " ");
			string[] dataSet = data.Split(arrySpMarker);

			foreach (string value in dataSet)
			{
				// IndexOf must be 0, so the space and switch word count only at the very start of
				// a segment. For " iv onText", Remove(0, 6) leaves "Text".
				if (value.IndexOf(" " + SetIVorWSCode(interview), StringComparison.OrdinalIgnoreCase) == 0)
					processedData += value.Remove(0, 6);
				else if (value.IndexOf(" " + SetIVorWSCode(!interview), StringComparison.OrdinalIgnoreCase) == 0 && interview == true)
					continue;
				else
					processedData += value;
			}
			// Every tilde is consumed by the split, so no tilde survives into the result.
			return processedData;
		}

		private static bool IsFieldNumberType(byte formattype)
		{
			// Only format codes 0x10, 0x24, 0x30 and 0x50 are treated as numeric when padding a
			// fixed field.
			bool _isFieldNumberType = false;

			switch (formattype)
			{

				case 0x10:
				case 0x24:
				case 0x30:
				case 0x50:
					_isFieldNumberType = true;
					break;
				default:
					_isFieldNumberType = false;
					break;

			}

			return _isFieldNumberType;
		}
		private string GetValueByFormNumberAndFieldControlBlock(FixedFormFieldControlBlock cb, uint entity, bool fixField, bool newPage)
		{
			string data = string.Empty;

			string formName = _printUtility.ConvertFormNameFromFormNumber(cb.Form);

			// An unknown form number gives an empty string, not an error.
			if (string.IsNullOrEmpty(formName))
				return data;

			using (FormHelper helper = new FormHelper(_return))
			{
				var formViewBinder = helper.GetFormViewBinder(formName, false);

				// A form with no entities also gives an empty string, and the current entity is
				// left untouched.
				if (formViewBinder != null && formViewBinder.GetEntities().Length != 0)
				{
					// Selects the entity by the occurrence passed in; the second argument is
					// always 1 here.
					formViewBinder.SetCurrent(entity, 1);
					data = ReportingDataFormatterHelper.DataFormatforFixedFormFieldControlBlock(formViewBinder.GetValue(Convert.ToInt32(cb.Field)), cb, _return.SysVars, newPage);
					if (fixField)
					{
						data = ReportingDataFormatterHelper.FormatFixedFieldData(data, IsFieldNumberType(cb.Format), cb.Len); ;
					}
				}
				return data;
			}
		}

		/// <summary>
		/// Returns the index of the first byte at or after start that differs from bFind. If the
		/// rest of the array equals bFind it returns the last index, and if start is past the end
		/// it returns -1.
		/// </summary>
		private static int FindBNE(int start, byte[] data, byte bFind)
		{
			int result = -1;
			for (int arrayPos = start; arrayPos < data.Length; arrayPos++)
			{
				result = arrayPos;
				if (data[arrayPos] != bFind)
				{
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// This will decode DIAG Text and it will return the string text
		/// </summary>
		/// <returns></returns>
		protected virtual string DecodeDiagText(int datalen, byte[] data, string param, uint occ, bool newPage, bool isFederalElectionForm = false)
		{
			byte[] subbuffer = null;
			int paramLength = 0;
			bool bUseFixParm = false;
            int columnToPrint = 0;

			StringBuilder documentContent = new StringBuilder();

            // Fix Occurance to match the set
            if (occ < 0)
                occ = 0;

            for (int arrayPos = 0; arrayPos < datalen; arrayPos++)
			{
				byte bTemp = data[arrayPos];

				switch (bTemp)
				{
					case 0x1A: // End of block marker
						{
							// This break leaves only the switch, not the loop, so decoding goes on
							// until datalen.
							break;
						}

					case (byte)FIXEDBLOCKS.FBID_ANYPAGE:
						{
							break;
						}

					case (byte)FIXEDBLOCKS.FBID_FIXEDPARAM:
						{
							paramLength = 4; // FixedParameterControlBlock
							subbuffer = new byte[paramLength];
							// The 4-byte parameter block follows its marker byte; the skip below
							// moves past it so its bytes are not printed as text.
							Buffer.BlockCopy(data, (arrayPos + 1), subbuffer, 0, paramLength);

							FixedParameterControlBlock fixedParamblock = PrintUtility.GetFixedParameterControlblock(subbuffer, 0);
							documentContent.Append(ReportingDataFormatterHelper.DataFormatforFixedParameterControlBlock(param, fixedParamblock, _return.SysVars, newPage));

							arrayPos = (arrayPos + paramLength);
							break;
						}

					case (byte)FIXEDBLOCKS.FBID_GETSET_FLD:
					case (byte)FIXEDBLOCKS.FBID_OVER_FLD:
					case (byte)FIXEDBLOCKS.FBID_GET_FLD:
					case (byte)FIXEDBLOCKS.FBID_SET_FLD:
						{
							paramLength = 11; // FixedFormFieldControlBlock
							subbuffer = new byte[paramLength];
							Buffer.BlockCopy(data, (arrayPos + 1), subbuffer, 0, paramLength);

                            FixedFormFieldControlBlock fixedFormFields = PrintUtility.GetFixedFormFieldControlblock(subbuffer, 0);

							// The OVER and GET kinds use fixed-width padding. Once set,
							// bUseFixParm stays true for every later field in this call.
							if ((data[arrayPos] == (byte)FIXEDBLOCKS.FBID_OVER_FLD) || (data[arrayPos] == (byte)FIXEDBLOCKS.FBID_GET_FLD))
							{
								bUseFixParm = true;
							}
							string entityValue = GetValueByFormNumberAndFieldControlBlock(fixedFormFields, occ, bUseFixParm, newPage);
                            // rowlen is the current column measured from the last line feed. With
                            // no line feed LastIndexOf gives -1, so in "AB" rowlen = 2 + 1 + 1 =
                            // 4.
                            var rowlen = documentContent.Length - (documentContent.ToString().LastIndexOf((Char)10)) + 1;
                            columnToPrint = Convert.ToInt32(fixedFormFields.Col) - rowlen;
                            if (columnToPrint > 0)
                            {
                                documentContent.Append(Spacing(columnToPrint));
                            }
                            documentContent.Append(entityValue);

							arrayPos = (arrayPos + paramLength);
							break;
						}

					case (byte)FIXEDBLOCKS.FBID_NEWLINE:
						{
							string content = string.Empty;
							// Adds 15 spaces as an indent, then skips the byte that follows the
							// newline marker.
							documentContent.Append(content.PadLeft(15, ' '));
							arrayPos = (arrayPos + 1);
							break;
						}

					default:
						{
							if (data[arrayPos] == ' ')
							{
								// A run of spaces just before an end-of-form, newline or GET/OVER
								// field is dropped, by placing arrayPos so the loop's increment
								// lands on that control byte.
								int iNE = FindBNE(arrayPos, data, (byte)' ');
								if ((data[iNE] == (byte)FIXEDBLOCKS.FBID_ENDFORM) ||
									 (data[iNE] == (byte)FIXEDBLOCKS.FBID_NEWLINE) || (data[iNE] == (byte)FIXEDBLOCKS.FBID_GET_FLD) || (data[iNE] == (byte)FIXEDBLOCKS.FBID_OVER_FLD))
								{
									arrayPos = (iNE - 1);
								}
								else
								{
									documentContent.Append(Convert.ToChar(data[arrayPos]));
								}
							}
							else
							{
								documentContent.Append(Convert.ToChar(data[arrayPos]));
							}
							break;
						}
				}
			}

            string finalContents = documentContent.ToString();

			// Change any '~' to " "
            finalContents = ProcessSpecialTildeSwitch(true, documentContent.ToString());

			// Change all line characters
			finalContents = PrintUtility.ConvertLineChars('-', '}', finalContents);
			finalContents = PrintUtility.ConvertLineChars('=', '~', finalContents);

            if(_printUtility.IsUpperCase(false, isFederalElectionForm))
            {
                finalContents = finalContents.ToUpper();
            }

            return finalContents;

		}

		/// <summary>
		/// This will decode DIAG Text and it will return the string text
		/// </summary>
        /// <returns></returns>
        protected virtual string DecodeDiagText(DiagBlockMeta dbMeta, DiagTableEntry diagEntry, bool newPage, string currentPageContent, bool isHeader)
        {
            byte[] subbuffer = null;
            int paramLength = 0, rowlen = 0, columnToPrint = 0;
            StringBuilder documentContent = new StringBuilder();
            // currentOcc keeps its value between fields, so a field that matches neither rule
            // reuses the previous occurrence (0 at first).
            uint currentOcc = 0;
            string param = diagEntry.DiagParam.ToString();
            List<int> safeNewLines = new List<int>();
            for (int arrayPos = 0; arrayPos < dbMeta.DataLength; arrayPos++)
            {
                byte bTemp = dbMeta.Data[arrayPos];

                switch (bTemp)
                {
                    case (byte)FIXEDBLOCKS.FBID_ENDFORM:
                        {
                            break;
                        }
                    case (byte)FIXEDBLOCKS.FBID_FIXEDPARAM:
                        {
                            paramLength = 4; // FixedParameterControlBlock
                            subbuffer = new byte[paramLength];
                            Buffer.BlockCopy(dbMeta.Data, (arrayPos + 1), subbuffer, 0, paramLength);

                            FixedParameterControlBlock fixedParamblock = PrintUtility.GetFixedParameterControlblock(subbuffer, 0);
                            documentContent.Append(ReportingDataFormatterHelper.DataFormatforFixedParameterControlBlock(param, fixedParamblock, _return.SysVars, newPage));

                            arrayPos = (arrayPos + paramLength);
                            break;
                        }
                    case (byte)FIXEDBLOCKS.FBID_GETSET_FLD:
                    case (byte)FIXEDBLOCKS.FBID_OVER_FLD:
                    case (byte)FIXEDBLOCKS.FBID_GET_FLD:
                    case (byte)FIXEDBLOCKS.FBID_SET_FLD:
                        {
                            bool bUseFixParm = false;
                            bool bUseDiagParm = false;

                            paramLength = 11; // FixedFormFieldControlBlock
                            subbuffer = new byte[paramLength];
                            Buffer.BlockCopy(dbMeta.Data, (arrayPos + 1), subbuffer, 0, paramLength);

                            FixedFormFieldControlBlock fixedFormFields = PrintUtility.GetFixedFormFieldControlblock(subbuffer, 0);

                            if (dbMeta.Data[arrayPos] == (byte)FIXEDBLOCKS.FBID_GET_FLD)
                            {
                                bUseDiagParm = true;
                            }

                            if ((dbMeta.Data[arrayPos] == (byte)FIXEDBLOCKS.FBID_OVER_FLD) || (dbMeta.Data[arrayPos] == (byte)FIXEDBLOCKS.FBID_GET_FLD))
                            {
                                bUseFixParm = true;
                            }

                            if ((dbMeta.Data[arrayPos] == (byte)FIXEDBLOCKS.FBID_GETSET_FLD) && (!bUseFixParm))
                            {
                                bUseDiagParm = true;
                            }

                            if (bUseDiagParm)
                            {
                                // A DiagParam of 0 or less keeps the current occurrence rather
                                // than selecting occurrence 0.
                                if (diagEntry.DiagParam > 0)
                                {
                                    currentOcc = Convert.ToUInt32(diagEntry.DiagParam);
                                }
                            }
                            else
                            {
                                if (fixedFormFields.Form == diagEntry.FormNumber)
                                {
                                    currentOcc = diagEntry.Occurrence;
                                }
                            }
                            string entityValue = GetValueByFormNumberAndFieldControlBlock(fixedFormFields, currentOcc, bUseFixParm, newPage);

                            if (dbMeta.ParamAllCap)
                            {
                                entityValue = entityValue.ToUpper();
                            }

                            rowlen = (documentContent.Length - (documentContent.ToString().LastIndexOf((Char)10)));
                            // The column is compared with the current line length measured from
                            // the last line feed.
                            columnToPrint = Convert.ToInt32(fixedFormFields.Col) - rowlen;
                            if (columnToPrint > 0)
                            {
                                documentContent.Append(Spacing(columnToPrint));
                            }

                            documentContent.Append(entityValue);
                            arrayPos = (arrayPos + paramLength);
                            break;
                        }
                    case (byte)FIXEDBLOCKS.FBID_NEWLINE:
                        {
                            string currentContent = documentContent.ToString();
                            if (!string.IsNullOrEmpty(currentContent))
                            {
                                int lastNewLine = currentContent.LastIndexOf((Char)10);
                                // The byte after the newline marker is the margin for the next
                                // line; this assumes a byte follows the marker within Data.
                                int nextLeftMargin = dbMeta.Data[arrayPos + 1];
                                // lastNewLine == 0 is treated as no line feed, so the whole text
                                // counts as the last line.
                                int lenLastNewLine = lastNewLine > 0 ? currentContent.Length - lastNewLine - 1 : currentContent.Length;
                                int delta = nextLeftMargin - lenLastNewLine;

                                if (delta > 0)
                                {
                                    currentContent += Spacing(delta);
                                }
                                else if (delta < 0)
                                {
                                    if (lastNewLine >= 0)
                                    {
                                        // Cuts the last line back to nextLeftMargin characters
                                        // when it is longer.
                                        currentContent = currentContent.Remove(lastNewLine + 1 + nextLeftMargin);
                                    }
                                    else
                                    {
                                        currentContent = currentContent.Remove(nextLeftMargin);
                                    }
                                }
                                if (lastNewLine >= 0)
                                {
                                    currentContent = currentContent.Insert(lastNewLine + 1, Spacing(dbMeta.LeftMargin));
                                }
                                else
                                {
                                    currentContent = currentContent.Insert(0, Spacing(dbMeta.LeftMargin));
                                }

                                // Records line breaks that already have their margin, so the
                                // margin loop below does not indent them again.
                                if (lastNewLine >= 0)
                                    safeNewLines.Add(lastNewLine);

                                documentContent.Remove(0, documentContent.Length);
                                documentContent.Append(currentContent);
                            }
                            arrayPos = (arrayPos + 1);
                            break;
                        }
                    case (byte)FIXEDBLOCKS.FBID_ANYPAGE:
                        {
                            documentContent.Append(LineSkip(1));
                            break;
                        }
                    case 0x1A: // End of block marker
                        {
                            // Pads the page to 32 lines, with the page content wrapped at 84
                            // columns. LineSkip does nothing when the page already has 32 or more
                            // lines.
                            var lines = LineWrapHelper.Wrap(currentPageContent, 84);
                            
                            var tf = lines.Count;
                            documentContent.Append(LineSkip(32 - tf));
                            break;
                        }
                    default:
                        {
                            if (dbMeta.Data[arrayPos] == ' ')
                            {
                                int iNE = FindBNE(arrayPos, dbMeta.Data, (byte)' ');
                                if ((dbMeta.Data[iNE] == (byte)FIXEDBLOCKS.FBID_ENDFORM) || (dbMeta.Data[iNE] == (byte)FIXEDBLOCKS.FBID_NEWLINE) ||
                                    (dbMeta.Data[iNE] == (byte)FIXEDBLOCKS.FBID_GET_FLD) || (dbMeta.Data[iNE] == (byte)FIXEDBLOCKS.FBID_OVER_FLD))
                                {
                                    // Unlike the other overload, the byte at arrayPos is still
                                    // appended after the skip, so one space stays.
                                    arrayPos = (iNE - 1);
                                }
                            }
                            documentContent.Append(Convert.ToChar(dbMeta.Data[arrayPos]));
                            break;
                        }
                }
            }

            // The trailing CRLF is removed so the next block continues on the same line.
            if (dbMeta.AttachToNextBlock && documentContent.ToString().EndsWith("\r\n"))
            {
                int totalLength = documentContent.Length;
                if (totalLength >= 2)
                {
                    documentContent.Remove(totalLength - 2, 2);
                }
            }

            if (dbMeta.AttachToPreviousBlock && documentContent.ToString().StartsWith("\r\n") && documentContent.Length >= 2)
            {
                documentContent.Remove(0, 2);
            }

            // deltaSourceLength below is the number of characters removed or added by the
            // trimming, and it shifts the safe-newline positions. For example, 3 spaces trimmed
            // gives a delta of 3, so a safe newline at 10 is compared at 7.
            int sourceLength = documentContent.ToString().Length;

            string actualSourceContent = string.Empty;
            if (dbMeta.AttachToPreviousBlock)
            {
                actualSourceContent = documentContent.ToString();
            }
            else if (currentPageContent.Length > 0 && !currentPageContent.EndsWith("\r\n"))
            {
                actualSourceContent = "\r\n";
                if (safeNewLines.Count > 0)
                    actualSourceContent += documentContent.ToString().TrimStart(' ');
                else
                    actualSourceContent += documentContent.ToString();
            }
            else
            {
                if (isHeader)
                    actualSourceContent += documentContent.ToString();
                else
                {
                    if (safeNewLines.Count > 0)
                        actualSourceContent = documentContent.ToString().TrimStart(' ');
                    else
                        actualSourceContent += documentContent.ToString();
                }
            }

            int actualSourceLength = actualSourceContent.Length;
            int deltaSourceLength = sourceLength - actualSourceLength;

            if (!isHeader)
            {
                documentContent.Remove(0, documentContent.Length);
                // Blank lines before a block are added only to non-header blocks; headers never
                // get them.
                documentContent.Append(LineSkip(dbMeta.InsertBlankLinesBeforeBlock));

                if (!string.IsNullOrEmpty(actualSourceContent))
                {
                    if (!dbMeta.AttachToPreviousBlock)
                    {
                        documentContent.Append(Spacing(dbMeta.LeftMargin));
                    }
                    bool characterHasNewLine = actualSourceContent[0] == '\n';
                    for (int i = 0; i < actualSourceContent.Length; ++i)
                    {
                        // The first character after each line feed gets the left margin, unless
                        // that line feed was recorded as safe.
                        if (actualSourceContent[i] != '\n' && actualSourceContent[i] != '\r' && characterHasNewLine)
                        {
                            bool needToInsertMarginSpaces = true;
                            foreach (int safeNewLine in safeNewLines)
                            {
                                int actualSafeNewLine = safeNewLine - deltaSourceLength;
                                if (actualSafeNewLine == i - 1)
                                {
                                    needToInsertMarginSpaces = false;
                                    break;
                                }
                                else if (actualSafeNewLine > i - 1)
                                {
                                    // Safe newlines are added in increasing order, so the search
                                    // can stop at the first one past i - 1.
                                    break;
                                }
                            }
                            if (needToInsertMarginSpaces)
                            {
                                documentContent.Append(Spacing(dbMeta.LeftMargin));
                            }
                        }
                        documentContent.Append(actualSourceContent[i]);
                        if (actualSourceContent[i] == '\n')
                        {
                            characterHasNewLine = true;
                        }
                        else
                        {
                            characterHasNewLine = false;
                        }
                    }
                }
                actualSourceContent = documentContent.ToString();
            }

            actualSourceContent = ProcessSpecialTildeSwitch(true, actualSourceContent);

            actualSourceContent = PrintUtility.ConvertLineChars('-', '}', actualSourceContent);
            actualSourceContent = PrintUtility.ConvertLineChars('=', '~', actualSourceContent);

            // Upper-casing runs last, so it also affects the margin and tilde output; the
            // election-form flag is not passed here.
            if (_printUtility.IsUpperCase(true))
            {
                actualSourceContent = actualSourceContent.ToUpper();
            }
            documentContent = new StringBuilder();
            documentContent.Append(actualSourceContent);
            documentContent.Append(LineSkip(dbMeta.InsertBlankLinesAfterBlock));
            return documentContent.ToString();
        }

		#region Formatting methods

		/// <summary>
		/// Formats a string to add blank lines and spaces padding at the right
		/// </summary>
		/// <param name="numberOfLines">Line Count passed in</param>
		/// <returns>CRLF's</returns>
		protected string LineSkip(int numberOfLines)
		{
			StringBuilder lineSkip = new StringBuilder();
			for (int i = 0; i < numberOfLines; i++)
			{
				lineSkip.Append("\r\n");
			}

			return lineSkip.ToString();
		}

		/// <summary>
		/// Formats a string to add blank spaces
		/// </summary>
		/// <param name="numberOfspaces">Number Of blank space request</param>
		/// <returns></returns>
		protected string Spacing(int numberOfspaces)
		{
			StringBuilder strSpacing = new StringBuilder();
			for (int i = 0; i < numberOfspaces; i++)
			{
				strSpacing.Append(" ");
			}

			return strSpacing.ToString();
		}
		
		/// <summary>
		/// Formats a string to add blank lines and spaces padding at the right
		/// </summary>
		/// <param name="lineSkipBeforeBlock">Blank Line skips before</param>
		/// <param name="lineSkipAfterBlock">Blank Line skips after</param>
		/// <param name="leftMargin">Left Padding</param>
		/// <param name="content">Actual Content</param>
		/// <returns></returns>
		public virtual string FormatContent(int lineSkipBeforeBlock, int lineSkipAfterBlock, int leftMargin, string content)
		{
			StringBuilder fmtString = new StringBuilder();

			fmtString.Append(LineSkip(lineSkipBeforeBlock));
			fmtString.Append(Spacing(leftMargin));
			fmtString.Append(content);
			fmtString.Append(LineSkip(lineSkipAfterBlock));

			return fmtString.ToString();
		}		

		/// <summary>
		///    Counts the number of lines required for a given text. It takes into account the number of data
		///    per line.  It returns the number of lines.
		///    This method takes into account blank lines that are preceded by \n. An assumption is made as
		///    to the \r\n sequence.  It is assumed that when \n is encountered, it is preceeded with a \r that
		///    is not captured in this count.
		/// </summary>
		/// <param name="data">string to process</param>
		/// <param name="maxPerline">maximum number of chars allowed per line</param>
		/// <returns></returns>
		public virtual int LineRequire(string data, int maxPerline)
		{
			int dataLen = data.Length;
			int lines = 0;
			int prevPos = 0;
			
			//account for line one special condition
			for (int ix = 0;ix < dataLen;ix++)
			{
				if (data[ix] == '\n')
				{
					if (ix-prevPos > maxPerline)
						lines+= Convert.ToInt32(Math.Ceiling(Convert.ToDouble((Convert.ToDouble(ix - prevPos) / Convert.ToDouble(maxPerline)))));
					else 
						lines += 1;
					// prevPos is set to the line feed itself, so every later segment length
					// includes that line feed.
					prevPos = ix;
				}

			}

			return lines;
		}
		

		/// <summary>
		/// Structure for document content
		/// </summary>
		protected struct DocumentHeader
		{
			/// <summary>
			/// String Header Data
			/// </summary>
			public string Data { get; set; }
			/// <summary>
			/// Length of the Data
			/// </summary>
			public int Length { get; set; }			
		}

		#endregion
		#endregion		
    }

    public class HeaderFooterRules
    {
        public HeaderFooterRules()
        {
            HFBlockType = HFBLOCKTYPE.NONE;
            HFPrintCode = HFPRINTCODE.NONE;
            HFSkipHdrFtr = false;
            HFContent = string.Empty;
        }
        /// <summary>
        /// Gets or sets the HF Block type
        /// </summary>
        public HFBLOCKTYPE HFBlockType
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the HF Print Code
        /// </summary>
        public HFPRINTCODE HFPrintCode
        {
            get;
            set;
        }


        /// <summary>
        /// Gets or sets the HF Skip HDR FTR
        /// </summary>
        public bool HFSkipHdrFtr
        {
            get;
            set;
        }


        /// <summary>
        /// Gets or sets the HFContent 
        /// </summary>
        public string HFContent
        {
            get;
            set;
        }
    }

    public class DiagBlockMeta
    {

        /// <summary>
        /// Represents the left margin for the block
        /// </summary>
        public int LeftMargin { get; set; }

        /// <summary>
        /// Represents the next line's left margin.  If this is a line continuation,
        /// the opening left margin will be the same as for the first line.
        /// </summary>
        public int NextLeftMargin { get; set; }

        /// <summary>
        /// Represents the right margin for the block
        /// </summary>
        public int RightMargin { get; set; }

        /// <summary>
        /// Represents the top margin for the block
        /// </summary>
        public int TopMargin { get; set; }

        /// <summary>
        /// Represents the bottom margin for the block
        /// </summary>
        public int BottomMargin { get; set; }

        /// <summary>
        /// Represents the attach-to-previous-block indicator
        /// </summary>
        public bool AttachToPreviousBlock { get; set; }

        /// <summary>
        /// Represents the attach-to-next-block indicator
        /// </summary>
        public bool AttachToNextBlock { get; set; }

        /// <summary>
        /// Represents the line skip before indicator
        /// </summary>
        public int InsertBlankLinesBeforeBlock { get; set; }

        /// <summary>
        /// Represents the line skip after indicator
        /// </summary>
        public int InsertBlankLinesAfterBlock { get; set; }

        /// <summary>
        /// Represents whether or not to use a new PageID for this block
        /// </summary>
        public bool ForceNewPage { get; set; }

        /// <summary>
        /// Represents whether or not this block must fit on the current page
        /// </summary>
        public bool MustFitOnPage { get; set; }

        /// <summary>
        /// Represents whether or not the parameter should be converted to all caps
        /// </summary>
        public bool ParamAllCap { get; set; }

        /// <summary>
        /// Represents the diag item data to process
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// Represents the length of the diag item data to process
        /// </summary>
        public int DataLength { get; set; }

    }
}
