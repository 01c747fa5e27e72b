/*
 * Shows Magento errors as message boxes holding only the exception's Message text. Start hooks
 * ExceptionHelper.Process once, so later calls add no second handler and each reported error opens
 * one box.
 */
using System;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Magento.BLL;

namespace JSON.GTA.Magento
{
    /// <summary>
    /// 显示 Magento 模块的错误：窗口交给它的，以及 Start 之后业务层报告的（ExceptionHelper.Process）
    /// </summary>
    internal static class ExceptionProcessor
    {
        private static bool _started;

        public static void Start()
        {
            if (_started)
                return;
            _started = true;
            ExceptionHelper.Process += (sender, e) => Process(e.Exception);
        }

        public static void Process(Exception exception)
        {
            MessageBoxHelper.ShowMessage(exception.Message);
        }
    }
}
