/*
 * Arithmetic operations, Add = 0 through Divide = 3, without the Replace found in CalculateMode.
 */
using System;
using JSON.GTA.Logistics;
using Newtonsoft.Json;

namespace JSON.GTA.Converter
{
    public enum CalcWay
    {
        Add,
        Subtract,     //减去
        Multiply,
        Divide
    }
}
