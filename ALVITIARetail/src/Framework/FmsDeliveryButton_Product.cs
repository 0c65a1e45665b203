/*
 * Tracks the products selected for one survey field and keeps them in the action data as
 * comma-joined ids. LoadAsync splits the stored string, fetches each id from the product service
 * and drops the ids that are not found. SaveAsync and Values rebuild the id string from the held
 * products. PerformValidation succeeds when the list is not empty, and it stores that result under
 * the button that Initialize creates, so Initialize has to run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Models;
using Xamarin.Forms;

namespace ALVITIA.Framework
{
    public class FmsDeliveryButton_Product : FmsControl
    {
        public FmsDeliveryButton_Product(IWindowContext window_context, FmsJsonData data, int depth) : base(window_context, data, depth)
        {
        }
        TextButton button;
        readonly List<ProductModel> products = new List<ProductModel>();
        public override void Initialize(FmsSurveyActionModel fms_survey_action)
        {
            _tryAddHeader();
            _tryAddLabel();
            button = new TextButton(_window_context)
            {
                Text = _data.Header ?? string.Empty,
                ClickedCommand = new Command(() =>
                {
                    return;
                }),
            };
            _addView(button, true);
            var label = new TextControl(_window_context)
            {
                Text = "This feature (fms delivery product) is not implemented yet.",
            };
            _addView(label, true);
        }
        public override Task LoadAsync(ActionDataJson actionData)
        {
            if (actionData.mValues.ContainsKey(_data.Id))
            {
                if (!string.IsNullOrWhiteSpace(actionData.mValues[_data.Id]))
                {
                    // Splitting "3,8" gives two ids; each goes through GetById, and a null result
                    // is filtered out before AddRange.
                    products.AddRange(actionData.mValues[_data.Id].Split(',').Select(i => _wrapper.Get<Retail.ProductService>().GetById(0, i.ToLong())).Where(r => r != null));
                }
                else
                {
                    products.Clear();
                }
            }
            return Task.CompletedTask;
        }
        public override Task SaveAsync(ActionDataJson actionData)
        {
            // The key is written only when products are held; an empty list leaves the previous
            // entry in place.
            if (products.Count > 0)
                actionData.mValues[_data.Id] = products.Select(r => r.id).Join(",");
            return Task.CompletedTask;
        }
        public override bool PerformValidation()
        {
            var result = products.Count > 0;
            ValidationScope.IsValid[button] = result;
            return result;
        }
        public override string[] Values { get { return new string[] { products.Select(r => r.id).Join(",") }; } }
    }
}
