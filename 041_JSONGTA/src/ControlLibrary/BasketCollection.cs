/*
 * A list of SelectTime groups, each holding TranslateModule entries.
 */
using System.Collections.Generic;

namespace JSON.GTA.ControlLibrary
{
    public class BasketCollection : List<SelectTime>
    {        
    }
}
