/*
 * Event data carrying two upload flags and an upload URL string.
 */
using Advanced_Combat_Tracker;
using System;
namespace FFXIV_ACT_Plugin
{
  public class ParseUploadSettings : EventArgs
  {
    public bool EnableUpload;
    public bool UploadPromptAsked;
    public string URL;
  }
}
