/*
 * Collects string constants whose text describes the version-information fields of an executable,
 * one constant per field, such as the file name, the company, the product details and the version
 * numbers. Nothing in the class reads them. As compile-time literals, they can be used wherever a
 * constant is required, including attribute arguments.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Invisibles.Units {
public static class VersionInfo {
  /// <summary>
  /// The text states an order of use: the enabled flag is to be set before the file name.
  /// </summary>
  public const string SEnabled = "Enabled this before setting FileName";
  public const string SFileName = "File name of file to find";
  public const string SCompanyName = "Company Name Company Name in version info of exe ";
  public const string SFileDescription = "File Description in version info of exe";
  public const string SFileVersion = "File Version in version info of exe";
  public const string SInternalName = "Internal Name in version info of exe";
  public const string SLanguage = "Language in version info of exe";
  public const string SLegalCopyright = "Legal Copyright in version info of exe";
  public const string SLegalTrademarks = "Legal Trademarks in version info of exe";
  public const string SOriginalFileName = "Original File Name in version info of exe";
  public const string SProductName = "Product Name in version info of exe";
  public const string SProductVersion = "Product Version in version info of exe";
  public const string SComments = "Comments in version info of exe";
  public const string SMajorVersion = "Major Version no of version info of exe";
  public const string SMinorVersion = "Minor Version no of version info of exe";
  public const string SRelease = "Release No of version info of exe";
  public const string SBuild = "Build No of version info of exe";
  /// <summary>
  /// These last two describe the numeric record forms of the product and file versions, as opposed
  /// to the string forms above.
  /// </summary>
  public const string SProductVersionNum = "Product Version as Number record in version info of exe";
  public const string SFileVersionNum = "File Version as Number record in version info of exe";
}

}
