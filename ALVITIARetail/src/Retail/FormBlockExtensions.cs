/*
 * Supplies one shared IFormBlock, MainBlock, whose members all return fixed values: order 0, zero
 * ids, the name "DEFAULT", an empty title, no title shown and no border. Its table, parent block,
 * parent tab and read and write rules are all null.
 */
using System.Collections.Immutable;
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Standard;
using ALVITIA.Forms;
namespace ALVITIA.Retail
{
    public static class FormBlockExtensions
    {
        /// <summary>
        /// Created once when the class is first used; every caller gets the same instance.
        /// </summary>
        public static readonly IFormBlock MainBlock = new MainFormBlock();

        /// <summary>
        /// All members are explicit interface implementations, so they can only be reached through
        /// an IFormBlock or IFormItem reference.
        /// </summary>
        public class MainFormBlock : IFormBlock, IFormItem
        {
            long IFormItem.form_item_order => 0L;
            RowIdentifier IFormBlock.form_block_id => RowIdentifier.Zero;
            RowIdentifier IFormBlock.form_block_parent_block_id => RowIdentifier.Zero;
            RowIdentifier IFormBlock.form_block_parent_tab_id => RowIdentifier.Zero;
            string IFormBlock.form_block_name => "DEFAULT";
            string IFormBlock.form_block_title => "";
            uint IFormBlock.form_block_show_title => 0;
            uint IFormBlock.form_block_has_border => 0;
            Table IFormBlock.Table => null;
            IFormBlock IFormBlock.GetParentBlock()
            {
                return null;
            }
            IFormTab IFormBlock.GetParentTab()
            {
                return null;
            }
            /// <summary>
            /// No rule object is returned, so callers get null for both the read and the write
            /// rule.
            /// </summary>
            IExpression IFormBlock.GetReadRule()
            {
                return null;
            }
            IExpression IFormBlock.GetWriteRule()
            {
                return null;
            }
        }
    }
}
