/*
 * Contract for a bindable, validatable login source that exposes an icon and title and returns
 * member info on login.
 */
using JSON.GTA.API.Contract;
using System;
using System.ComponentModel;

namespace JSON.GTA.View
{
    interface ILogin : INotifyPropertyChanged, IDataErrorInfo
    {
        Uri Icon { get; }
        String Title { get; }
        MemberInfo Login();
    }
}
