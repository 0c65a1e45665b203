/*
 * Groups a form cell, the view inside it, an async callback that applies rules, and the field
 * shown, as plain public fields.
 */
using ALVITIA.Framework;
using ALVITIA.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ALVITIA.Retail
{
    public sealed class FormControlInfo
    {
        public ResponsiveCell Cell;
        public View View;
        public Func<Task> ApplyRulesFunc;
        public IField Field;
    }
}
