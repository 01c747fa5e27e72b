/*
 * Wraps the white-background removal dialog. The constructor keeps the urls and a callback.
 * ShowDialog opens a PicturesOfWhite window on those urls and, only when it returns true, maps the
 * window's results to contract entities for the callback before returning the dialog result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.ControlLibrary.MelroDex;
using PicturesOfWhiteEntity = JSON.GTA.API.Contract.PicturesOfWhiteEntity;
using ImageTpye = JSON.GTA.API.Contract.ImageTpye;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// 给出的图片去白底：打开去白底窗口（041 PicturesOfWhite），确定后把每张图的结果交给 callback
    /// （处理后的地址为空即失败）
    /// </summary>
    public class SelectPicturesOfWhite
    {
        private readonly string[] _imageUrls;
        private readonly Action<List<PicturesOfWhiteEntity>> _callback;

        public SelectPicturesOfWhite(string[] imageUrls, Action<List<PicturesOfWhiteEntity>> callback)
        {
            // A null url array becomes empty, so ShowDialog still opens a window, with no images.
            _imageUrls = imageUrls ?? new string[0];
            _callback = callback;
        }

        public bool? ShowDialog()
        {
            var window = new PicturesOfWhite(_imageUrls.Select(url => new ImagesData(url)).ToList());
            var result = window.ShowDialog();
            if (result == true && _callback != null)
            {
                // A null result list gives the callback an empty list; each entry's Type is Failed
                // when OpaqueUrl is blank and Successful otherwise.
                _callback((window.Datas ?? new List<global::GTA.AliTranslate.SdkModel.PicturesOfWhiteEntity>()).Select(d => new PicturesOfWhiteEntity
                {
                    ImageUrl = d.ImageUrl,
                    OpaqueUrl = d.OpaqueUrl,
                    Type = string.IsNullOrWhiteSpace(d.OpaqueUrl) ? ImageTpye.Failed : ImageTpye.Successful
                }).ToList());
            }
            return result;
        }
    }
}
