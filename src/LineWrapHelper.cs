using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace MELRILIX.Print.Printing.Classes
{
  /// <summary>
  /// Describes a utility class that can be used to break a line into text lines
  /// for printing. It has the capability of packing the text as close to the
  /// right margin as possible during processing.
  /// </summary>
  public class LineWrapHelper
  {
    // turn on the 'real' work for carrage return patterns
    private static List<string> SplitCarrageReturnNewLines(string Text)
    {
      // create list of results
      List<string> result = new List<string>();

      // quit now if we have nothing to do.
      if (Text.Length == 0)
        return result;


      // position in source string
      int splitPosition = 0;
      int newPos = 0;
      int copyLen = 0;

      // run through the source string and break it
      do
      {
        // find next split character
        newPos = Text.IndexOf(Environment.NewLine, splitPosition);

        // Splits on Environment.NewLine, so a lone '\r' or '\n' that is not it stays inside the
        // text pieces.
        if (newPos >= 0)
        {
          // break it up    
          if (newPos > splitPosition)
          {
            copyLen = (newPos - splitPosition);
            string tmpString = Text.Substring(splitPosition, copyLen);
            result.Add(tmpString);

            // Each newline is kept as its own list item so Wrap can see it and end the line there.
            result.Add(Environment.NewLine);
          }
          else if (newPos == splitPosition)
          {
            // found it at first character
            string tmpString = Text.Substring(splitPosition, Environment.NewLine.Length);
            result.Add(tmpString);
          }

          // position to next character after split char
          splitPosition = (newPos + Environment.NewLine.Length);
        }
        // if char position < 0, no more split chars, get the rest of the string
        else
        {
          // copy the rest of the string
          copyLen = (Text.Length - splitPosition);
          string tmpString = Text.Substring(splitPosition, copyLen);
          result.Add(tmpString);

          // indicate end of copy
          splitPosition += copyLen;
        }

      } while (splitPosition < Text.Length);

      return result;
    }

    /// <summary>
    /// Break up the given string into words, with given split char as demarcations.
    /// Splits big words with lenght bigger than chunkSize.
    /// </summary>
    /// <param name="Text">Text to be split.</param>
    /// <param name="splitChar">Character to be used as word-delimiter.</param>
    /// <param name="chunkSize">The size of word-chunk.</param>
    /// <returns></returns>
    private static List<string> SplitWord(string Text, char splitChar, int chunkSize)
    {
      // create list of results
      List<string> result = new List<string>();

      // quit now if we have nothing to do.
      if (Text.Length == 0)
        return result;

      // position in source string
      int splitPosition = 0;
      int newPos = 0;
      int copyLen = 0;

      // run through the source string and break it
      do
      {
        // find next split character
        newPos = Text.IndexOf(splitChar, splitPosition);
        // A run of separators gives one separator item each, so "a  b" becomes "a", " ", " ", "b".
        if (newPos >= 0)
        {
          // break it up
          if (newPos > splitPosition)
          {
            copyLen = (newPos - splitPosition);
            string tmpString = Text.Substring(splitPosition, copyLen);

            if (tmpString.Length <= chunkSize)
            {
              result.Add(tmpString);
            }
            else
              result.AddRange(SplitAWordBySize(tmpString, chunkSize));
            // The separator is kept as an item, so Wrap can write spaces back between words.
            result.Add(splitChar.ToString());
          }
          else if (newPos == splitPosition)
          {
            // found it at first character
            string tmpString = Text.Substring(splitPosition, 1);
            if (tmpString.Length <= chunkSize)
            {
              result.Add(tmpString);
            }
            else
              result.AddRange(SplitAWordBySize(tmpString, chunkSize));
          }

          // position to next character after split char
          splitPosition = (newPos + 1);
        }
        // if char position < 0, no more split chars, get the rest of the string
        else
        {
          // copy the rest of the string
          copyLen = (Text.Length - splitPosition);
          string tmpString = Text.Substring(splitPosition, copyLen);

          if (tmpString.Length <= chunkSize)
          {
            result.Add(tmpString);
          }
          else
            result.AddRange(SplitAWordBySize(tmpString, chunkSize));

          // indicate end of copy
          splitPosition += copyLen;
        }
      } while (splitPosition < Text.Length);

      return result;
    }


    /// <summary>
    /// Splits a big words with length bigger than chunkSize into chunks.
    /// </summary>
    /// <param name="longstr">Text to be split.</param>
    /// <param name="chunkSize">The size of word-chunk.</param>
    /// <returns></returns>
    private static List<string> SplitAWordBySize(string longstr, int chunkSize)
    {
      List<string> chunksList = new List<string>();
      int len = longstr.Length;
      int wordLength = chunkSize;
      // The last chunk takes whatever is left; with chunkSize 4, "abcdefghij" gives "abcd",
      // "efgh", "ij". A chunkSize of zero or less never moves i forward, so callers must pass a
      // positive width.
      for (int i = 0; i < len; i += wordLength)
      {
        if (i + chunkSize > len)
          wordLength = (len - i);
        chunksList.Add(longstr.Substring(i, wordLength));
      }
      return chunksList;
    }

    /// <summary>
    /// Breaks up the given string into individual words
    /// </summary>
    /// <param name="Text"></param>
    /// <returns></returns>
    private static List<string> SplitWords(string Text, int chunkSize)
    {
      List<string> result = new List<string>();

      List<string> splitByBlanks = SplitWord(Text, ' ', chunkSize);

      // break out the unescaped carage returns
      string str;
      int length, found;

      // The pattern is built on every call; a URL that matches is split at '/' so it can break
      // across lines there, not only at spaces.
      Regex URLWithoutTrailerRegex = new Regex(@"(http|ftp|https):\/\/[\w\-_]+(\.[\w\-_]+)+([\w\-\.,@?^=%&amp;:/~\+#]*[\w\-\@?^=%&amp;/~\+#])?");
      for (int n = 0; n < splitByBlanks.Count; n++)
      {
        str = splitByBlanks[n];
        length = str.Length;

        // if there are new line chars, break them out
        found = str.IndexOfAny(new char[] { '\r', '\n' });
        if (found == -1)
        {
          if (URLWithoutTrailerRegex.IsMatch(str))
          {
            char[] delimiters = { '/' };
            string[] splitURL = str.Split(delimiters);
            for (int i = 0; i < splitURL.Count(); i++)
            {
              if (i == splitURL.Count() - 1)
              {
                result.Add(splitURL[i]);
              }
              else
              {
                if (splitURL[i].Contains(":"))
                  result.Add(splitURL[i] + "//");
                else if (splitURL[i] != string.Empty && splitURL[i].Trim() != string.Empty)
                  result.Add(splitURL[i] + "/");
              }

            }

          }
          else
            result.Add(str);
        }
        // position of carriage return is at last position of a string and some more characters exist before it
        else if (found + 1 == length)
        {
          result.Add(str.Substring(0, found));
          result.Add(str.Substring(found, 1));
        }
        else if (found + 1 < length && str.Contains(Environment.NewLine))
        {

          //fixed for Bug 102030. the carriage returns in the input string will be considered as newline webservices and 
          // not as white space characters.
          List<string> split_str = SplitCarrageReturnNewLines(str);
          for (int splitnewlinecount = 0; splitnewlinecount < split_str.Count; splitnewlinecount++)
          {
            result.Add(split_str[splitnewlinecount]);
          }
        }
        else
          result.Add(str);
      }
      return result;
    }

    /// <summary>
    /// Word wraps a string at the given width
    /// </summary>
    /// <param name="Text"></param>
    /// <param name="MaxWidth"></param>
    /// <returns></returns>
    public static List<string> Wrap(string Text, int MaxWidth)
    {
      return Wrap(Text, MaxWidth, 0);
    }
    /// <summary>
    /// leadingSpace indents every word after the first output line, so continuation lines start
    /// indented.
    /// </summary>
    public static List<string> Wrap(string Text, int MaxWidth, int leadingSpace)
    {
      StringBuilder sb = new StringBuilder();
      int linelength = 0;
      int wordlength;

      List<string> words;
      List<string> wraps = new List<string>();
      string str;
      words = SplitWords(Text, MaxWidth);
      for (int n = 0; n < words.Count; n++)
      {
        str = words[n];
        // The indent is added to every word on later lines, not only the first word of each line.
        if ((leadingSpace > 0) && (wraps.Count() >= 1) && (str != Environment.NewLine) && (str.Length + leadingSpace <= MaxWidth))
        {
          str = str.PadLeft(str.Length + leadingSpace);
        }
        wordlength = str.Length;

        // Packs words onto the current line while they fit; linelength counts characters already
        // on the line.
        while ((wordlength + linelength <= MaxWidth) && (n < words.Count))
        {
          if (str == " ")
          {
            sb.Append(' ');
            wordlength = 1;
          }
          else if (str == Environment.NewLine)
          {
            // 96344 - Carriage return
            if (sb.Length == 0 && wraps.Count > 0 && wraps.Last().Length > 0 && !wraps.Last().Contains(Environment.NewLine))
            {
              //do not create a new line in the array instead use the previous line to add string
              wraps[wraps.Count - 1] = wraps.Last().Insert(wraps.Last().Length, str);
            }
            else
            {
              sb.Append(Environment.NewLine);
              wraps.Add(sb.ToString());
              sb.Remove(0, sb.Length);
            }

            linelength = 0;
            wordlength = 0;
          }
          else
          {
            sb.Append(str);
          }
          linelength += wordlength;
          if (n + 1 < words.Count)
          {
            // bug-67736 char check for twin word item
            if (words[n + 1].Length + linelength + 1 > MaxWidth)
            {
              break;
            }
            else
            {
              n++;
              str = words[n];
              wordlength = str.Length;
            }
          }
          else
          {
            // On the last word, pushes linelength past MaxWidth so the loop ends and the line is
            // flushed below.
            linelength = MaxWidth + 1;
          }
        }
        if (n < words.Count)
        {
          // Any text still in the buffer is added as a line; newline items have already cleared
          // it.
          if (sb.Length > 0)
          {
            wraps.Add(sb.ToString());
            sb.Remove(0, sb.Length);
            linelength = 0;
            wordlength = 0;
          }
        }
      }              
      return wraps;
    }
  }//end of helper class
}
