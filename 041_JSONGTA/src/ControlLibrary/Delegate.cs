/*
 * Callback signatures for messages, confirmation and image selection; the two image selectors
 * return a bool and hand their Uri or Uris back through an out parameter.
 */
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;

namespace JSON.GTA.ControlLibrary
{
    public delegate void ShowMessageDelegate(string title, string message);
    public delegate void ShowMessageNoTitleDelegate(string message);
    public delegate void LockDetail(string search);
    public delegate bool ConfirmDelegate(string title, string message);
    public delegate bool SelectImageDelegate(out Uri image);
    public delegate bool SelectImagesDelegate(out IEnumerable<Uri> images);
}
