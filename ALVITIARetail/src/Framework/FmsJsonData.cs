using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using ALVITIA.Models;
using ALVITIA.Forms;
using ALVITIA.Forms.Properties;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Describes one survey form node as it comes from JSON. The child nodes in Data form a tree.
    /// </summary>
    public sealed class FmsJsonData
    {
        /// <summary>
        /// The unique id of this control
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// The control's type
        /// </summary>
        [JsonProperty("type")]
        [System.ComponentModel.DefaultValue(FmsControlType.None)]
        public FmsControlType Type { get; set; }

        /// <summary>
        /// The control's input type
        /// </summary>
        [JsonProperty("inputType")]
        [System.ComponentModel.DefaultValue(FmsControlInputType.None)]
        public FmsControlInputType InputType { get; set; }

        /// <summary>
        /// The fms_survey model's server id.
        /// Whenever this control tries to save data into the node's ActionData field
        /// ActionData field can only contain data for one single fms_survey id
        /// In case the ParentId is 0, control will not be loaded or saved, but will always be visible
        /// </summary>
        [JsonProperty("parentSurveyId")]
        public int ParentId { get; set; }

        /// <summary>
        /// For edit text control: This value specifies the text size.
        /// Set to empty or 0 if you want to use the default size.
        /// Set to 1 if you want the control's text size to be smaller
        /// </summary>
        [JsonProperty("small_text")]
        public int IsTextSmall { get; set; }

        /// <summary>
        /// For edit text control: This value specifies whether the control's input is required.
        /// Set to 0 if the input is optional
        /// Set to 1 if the input is required. The control will be validated when user taps the
        /// "Complete Survey" button.
        /// </summary>
        [JsonProperty("required")]
        public int IsRequired { get; set; }

        /// <summary>
        /// For edit text control: This is the number of maximume valid input lines.
        /// Default number is 3
        /// </summary>
        [JsonProperty("lines")]
        public int Lines { get; set; } = 3;

        /// <summary>
        /// Optional. Set this header value if you would like to display a header above this control.
        /// The header will be displayed only once for all child nodes in the data tree since header data
        /// is inherited downwards until it is either overwritten or is empty.
        /// </summary>
        [JsonProperty("header")]
        public string Header { get; set; }

        /// <summary>
        /// Optional. Set a generic parameter value in order to implement any functionality.
        /// </summary>
        [JsonProperty("param_1")]
        public string Param_1 { get; set; }

        /// <summary>
        /// Optional. Set a generic parameter value in order to implement any functionality.
        /// </summary>
        [JsonProperty("param_2")]
        public string Param_2 { get; set; }

        /// <summary>
        /// Optional. Set a generic parameter value in order to implement any functionality.
        /// </summary>
        [JsonProperty("param_3")]
        public string Param_3 { get; set; }

        /// <summary>
        /// Optional. Set a generic parameter value in order to implement any functionality.
        /// </summary>
        [JsonProperty("param_4")]
        public string Param_4 { get; set; }

        /// <summary>
        /// For edit text control: Set the default text value for this control
        /// </summary>
        [JsonProperty("label")]
        public string Label { get; set; }

        /// <summary>
        /// Set the values that get referenced by this control
        /// </summary>
        [JsonProperty("values")]
        public string[] Values { get; set; }

        /// <summary>
        /// Optional. <see cref="FmsFormTerm"/>
        /// </summary>
        [JsonProperty("fms_survey_form_term")]
        public FmsFormTerm FormTerm { get; set; }

        /// <summary>
        /// Optional. <see cref="FmsFormTerm"/>
        /// </summary>
        [JsonProperty("fms_survey_form_term_ref_form_id")]
        public string FormTermRefId { get; set; }

        /// <summary>
        /// Optional. <see cref="FmsFormTerm"/>
        /// </summary>
        [JsonProperty("fms_survey_form_term_operator")]
        public string FormTermOperator { get; set; }

        /// <summary>
        /// Optional. <see cref="FmsFormTerm"/>
        /// </summary>
        [JsonProperty("fms_survey_form_term_value")]
        public string FormTermValue { get; set; }

        /// <summary>
        /// Optional. Set custom error messages for this view
        /// </summary>
        [JsonProperty("error_messages")]
        public Dictionary<string, string> ErrorMessages { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Optional. Set this value to create a child tree view. This works recursively for all
        /// child nodes.
        /// </summary>
        [JsonProperty("data")]
        public FmsJsonData[] Data { get; set; } = new FmsJsonData[] {};

        /// <summary>
        /// Generate an instance of this control based on the current Type.
        /// </summary>
        public FmsControl GetControl(IWindowContext window_context, FmsSurveyActionModel fms_survey_action, int depth, IReadOnlyDictionary<string,object> reference_data)
        {
            // Unknown or None types fall back to a plain text field, so every node produces a
            // control.
            FmsControl control = null;

            if (Type == FmsControlType.LinearLayout)
            {
                control = new FmsLinearLayout(window_context, this, depth, reference_data);
            }
            else if (Type == FmsControlType.EditText)
            {
                // The input type matters only for EditText. Date, Time and DateTime get their own
                // pickers, and everything else becomes a text field.
                if (InputType == FmsControlInputType.Date)
                {
                    control = new FmsEditDate(window_context, this, depth);
                }
                else if (InputType == FmsControlInputType.Time)
                {
                    control = new FmsEditTime(window_context, this, depth);
                }
                else if (InputType == FmsControlInputType.DateTime)
                {
                    control = new FmsEditDateTime(window_context, this, depth);
                }
                else
                {
                    control = new FmsEditText(window_context, this, depth);
                } // if
            }
            else if (Type == FmsControlType.EditTextMulti)
            {
                control = new FmsEditTextMulti(window_context, this, depth);
            }
            else if (Type == FmsControlType.CheckBox)
            {
                control = new FmsCheckBox(window_context, this, depth);
            }
            else if (Type == FmsControlType.ValueContainer)
            {
                control = new FmsValueContainer(window_context, this, depth);
            }
            else if (Type == FmsControlType.ValidationMessage)
            {
                control = new FmsValidationMessage(window_context, this, depth);
            }
            else if (Type == FmsControlType.Text)
            {
                control = new FmsText(window_context, this, depth);
            }
            else if (Type == FmsControlType.Spinner)
            {
                control = new FmsSpinner(window_context, this, depth);
            }
            else if (Type == FmsControlType.SpinnerOther)
            {
                control = new FmsSpinnerWithOther(window_context, this, depth);
            }
            else if (Type == FmsControlType.BarcodeScan)
            {
                control = new FmsBarcodeScan(window_context, this, depth);
            }
            else if (Type == FmsControlType.SpinnerShopPostool)
            {
                control = new FmsSpinnerShop<PostoolModel>(window_context, this, window_context.Wrapper.Get<AbstractService<PostoolModel>>(), depth, null, null);
            }
            else if (Type == FmsControlType.SpinnerShopProduct)
            {
                control = new FmsSpinnerShop<ProductModel>(window_context, this, window_context.Wrapper.Get<AbstractService<ProductModel>>(), depth, null, null);
            } 
            else if (Type == FmsControlType.SpinnerShopMaterial)
            {
                control = new FmsSpinnerShop<MaterialModel>(window_context, this, window_context.Wrapper.Get<AbstractService<MaterialModel>>(), depth, null, null);
            } 
            else if (Type == FmsControlType.SpinnerShopDepartment)
            {
                control = new FmsSpinnerShop<ShopDepartmentModel>(window_context, this, window_context.Wrapper.Get<AbstractService<ShopDepartmentModel>>(), depth, null, null);
            } 
            else if (Type == FmsControlType.SpinnerShopDepartmentEdit)
            {
                // These edit variants open a create dialog for the selected entry. Competitor
                // additionally offers a selection page scoped to this survey action's server id
                // and shop.
                control = new FmsSpinnerShop<ShopDepartmentModel>(window_context, this, window_context.Wrapper.Get<AbstractService<ShopDepartmentModel>>(), depth, on_selected: async (shop_department) =>
                {
                    await window_context.GetNavigation().OpenDialogAsync(() =>
                    {
                        return new Retail.ShopDepartmentEditPage(window_context, mode: EditPageMode.Create, shop_department: shop_department);
                    });
                });
            }
            else if (Type == FmsControlType.SpinnerCompetitor)
            {
                control = new FmsSpinnerShop<CompetitorModel>(window_context, this, window_context.Wrapper.Get<AbstractService<CompetitorModel>>(), depth, null, null);
            } 
            else if (Type == FmsControlType.SpinnerCompetitorEdit)
            {
                control = new FmsSpinnerShop<CompetitorModel>(window_context, this, window_context.Wrapper.Get<AbstractService<CompetitorModel>>(), depth, on_selected: async (competitor) =>
                {
                    await window_context.GetNavigation().OpenDialogAsync(() =>
                    {
                        return new Retail.CompetitorEditPage(window_context, type: EditPageMode.Create, competitor_model: competitor, exclude_default_home_brewery: true, is_from_survey_form: true);
                    });
                }, on_new: async (handle_new_model_saved) =>
                {
                    await window_context.GetNavigation().NavigateToAsync(() =>
                    {
                        return new Retail.TypeCompetitorSelectPage(window_context, options: new Retail.TypeCompetitorSelectOptions(window_context, fms_survey_action.server_id, fms_survey_action.GetShop(), null, null, null, handle_new_model_saved));
                    });
                });
            }
            else if (Type == FmsControlType.DeliveryPostool)
            {
                control = new FmsDeliveryButton_Postool(window_context, this, depth);
            } 
            else if (Type == FmsControlType.DeliveryProduct)
            {
                control = new FmsDeliveryButton_Product(window_context, this, depth);
            } 
            else if (Type == FmsControlType.DeliveryMaterial)
            {
                control = new FmsDeliveryButton_Material(window_context, this, depth);
            }
            else if (Type == FmsControlType.PhotoButton)
            {
                control = new FmsPhotoControl(window_context, this, depth, reference_data);
            }
            else if (Type == FmsControlType.TypeMaterialList)
            {
                control = new FmsTypeMaterialListControl(window_context, this, depth);
            } 
            else if (Type == FmsControlType.Signature)
            {
                control = new FmsSignatureControl(window_context, this, depth, reference_data);
            }
            else if (Type == FmsControlType.Weighting)
            {
                control = new FmsWeighting(window_context, this, depth);
            }
            else if (Type == FmsControlType.BreaklineSmall)
            {
                control = new FmsBreaklineSmall(window_context, this, depth);
            }
            else
            {
                control = new FmsEditText(window_context, this, depth);
            } // if

            // Every control is initialized here right after it is created. The constructors
            // themselves do not build the views, so callers get a control that is ready to
            // display.
            control.Initialize(fms_survey_action);

            return control;
        } // GetControl
    } // FmsJsonData
} // ALVITIA.Framework
