/*
 * Tracks which shift, ctrl and alt keys are held, using key-down and key-up events, and maps keys
 * to characters. HandleKeyDown and HandleKeyUp set or clear one flag per modifier and return false
 * for any other key, so a caller can try them first and fall through to other handling. Both shift
 * keys share one flag, while ctrl and alt are tracked per side. ToChar produces a character only
 * for Return.
 */
namespace ALVITIA.Skia
{
    public sealed class SkiaTextInput
    {
        #region _is_*

        private bool _is_shift;

        private bool _is_leftctrl;
        private bool _is_rightctrl;

        private bool _is_leftalt;
        private bool _is_rightalt;

        private bool _is_ctrl => _is_leftctrl || _is_rightctrl;
        private bool _is_alt => _is_leftalt || _is_rightalt;
        /// <summary>
        /// AltGr counts as held only while left ctrl and right alt are both down.
        /// </summary>
        private bool _is_altgr => _is_leftctrl && _is_rightalt;

        #endregion

        #region is_*

        public bool is_shift => _is_shift;
        public bool is_leftctrl => _is_leftctrl;
        public bool is_rightctrl => _is_rightctrl;
        public bool is_leftalt => _is_leftalt;
        public bool is_rightalt => _is_rightalt;
        public bool is_ctrl => _is_ctrl;
        public bool is_alt => _is_alt;
        public bool is_altgr => _is_altgr;

        #endregion

        public SkiaTextInput()
        {
        }

        public bool ToChar(SkiaKey key, out char c)
        {
            // c stays '\0' for every key without a mapping, and the return value reports whether a
            // character was produced.
            c = '\0';
            if (key == SkiaKey.Return)
                c = '\n';

            Log.RemoveLater($"key: {key} ({(int)key})");
            return c != '\0';
        }

        public bool HandleKeyDown(SkiaKey key)
        {
            if (key == SkiaKey.LeftShift || key == SkiaKey.RightShift)
                _is_shift = true;
            else if (key == SkiaKey.LeftCtrl)
                _is_leftctrl = true;
            else if (key == SkiaKey.RightCtrl)
                _is_rightctrl = true;
            else if (key == SkiaKey.LeftAlt)
                _is_leftalt = true;
            else if (key == SkiaKey.RightAlt)
                _is_rightalt = true;
            else
                return false;
            return true;
        }

        public bool HandleKeyUp(SkiaKey key)
        {
            if (key == SkiaKey.LeftShift || key == SkiaKey.RightShift)
                _is_shift = false;
            else if (key == SkiaKey.LeftCtrl)
                _is_leftctrl = false;
            else if (key == SkiaKey.RightCtrl)
                _is_rightctrl = false;
            else if (key == SkiaKey.LeftAlt)
                _is_leftalt = false;
            else if (key == SkiaKey.RightAlt)
                _is_rightalt = false;
            else
                return false;
            return true;
        }
    }
}
