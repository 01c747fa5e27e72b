/*
 * Carries one image-selection request from ProductImagesViewModel to its handlers, passing the
 * shop and the image source in and returning the chosen images or a cancel flag.
 */
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;

namespace JSON.GTA.Wish.ViewModels
{
    public class SelectImageEventArgs : EventArgs
    {
        public IEnumerable<Uri> ImagesUrl;

        public IEnumerable<String> Images { get; set; }

        public Boolean Cancel { get; set; }

        public SelectImageType Type
        {
            get;
            private set;
        }

        public OnlineShop CurrentShop
        {
            get;
            private set;
        }

        public SelectImageEventArgs(OnlineShop currentShop, SelectImageType type)
        {
            this.CurrentShop = currentShop;
            this.Type = type;
            // The request starts out not cancelled, so a handler must opt in to cancelling it.
            this.Cancel = false;
        }
    }
}
