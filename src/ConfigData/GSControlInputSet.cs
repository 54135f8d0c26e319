/*
 * Holds the alternative bindings for one control as three parallel lists: index i of the inputs,
 * the triggers and the editable flags together describe one alternative. A slot's input stays null
 * until it is assigned. Otherwise it holds a boxed enum value, and the exact runtime type of that
 * value tells whether it is a button, a key or an analog. The Is* queries check the slot through
 * IsInputDefined. The GetInputAs* getters build on those queries and return an end-marker value
 * instead of throwing when the slot is empty, out of range or of another kind. A set grows by
 * appending uninitialized alternatives and is copied through Duplicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BravaFen.ConfigData
{
    public class GSControlInputSet
    {
        // Each input has three "parameters"
        // - The input, which may either be a button, a key or an analog of the controller
        // - a float to define the trigger threshold
        // - a bool to en/disable it

        public List<object> Inputs
        {
            // Replaces the list reference as given and does not check its length against Triggers
            // and CanModify. Callers must keep the three lists the same length, because
            // GetInputString reads a trigger at the same index as the input.
            set
            {
                m_inputs = value;
            }
            get { return m_inputs; }
        }

        public List<float> Triggers
        {
            set
            {
                m_triggers = value;
            }
            get { return m_triggers; }
        }

        public List<bool> CanModify
        {
            set
            {
                m_canModify = value;
            }
            get { return m_canModify; }
        }

        //------------
        // Private 
        //------------
        List<object> m_inputs = new List<object>();
        List<float> m_triggers = new List<float>();
        List<bool> m_canModify = new List<bool>();

        public GSControlInputSet()
        {

        }

        //--------------------------------------------------------------------------------------
        // Should be set to max alternative + 1 to handle preferred default value at the end
        //--------------------------------------------------------------------------------------
        public GSControlInputSet(int _maxAlternatives)
        {
            // Each list gets exactly _maxAlternatives entries: inputs start as null, meaning
            // undefined, and triggers start at 0. For 3 this gives [null,null,null] and [0,0,0].
            m_inputs = new List<object>(new object[_maxAlternatives]);
            m_triggers = new List<float>(new float[_maxAlternatives]);
            m_canModify = new List<bool>(new bool[_maxAlternatives]);
            // A new bool array is all false, so the flags are switched on one by one, and every
            // fresh alternative starts editable.
            for (int i = 0; i < _maxAlternatives; ++i)
            {
                m_canModify[i] = true;
            }
        } 

        //--------------------------------------------------------------------------------------
        // Deep copy
        //--------------------------------------------------------------------------------------
        public GSControlInputSet(GSControlInputSet _inputSet)
        {
            // ToArray copies each list, so adding, removing or replacing entries in the copy
            // leaves the source untouched. The input objects themselves are shared, not cloned.
            m_inputs = new List<object>(_inputSet.m_inputs.ToArray());
            m_triggers = new List<float>(_inputSet.m_triggers.ToArray());
            m_canModify = new List<bool>(_inputSet.m_canModify.ToArray());
        }

        //--------------------------------------------------------------------------------------
        // FindInput
        //--------------------------------------------------------------------------------------
        public int FindInput(object _input)
        {
            // Scans the slots in order and returns the index of the first match, or -1 when no
            // slot matches.
            for (int i = 0; i < m_inputs.Count; ++i)
            {
                if (m_inputs[i] == _input)
                {
                    return i;
                }
            }

            return -1;
        }

        //--------------------------------------------------------------------------------------
        // IsInputDefined
        //--------------------------------------------------------------------------------------
        public bool IsInputDefined(int _num)
        {
            // An index at or past the end counts as undefined rather than throwing, so callers can
            // probe any alternative number. With a Count of 2, _num 2 returns false.
            if (m_inputs.Count <= _num)
                return false;

            return (m_inputs[_num] != null);
        }

        //--------------------------------------------------------------------------------------
        // IsButton
        //--------------------------------------------------------------------------------------
        public bool IsButton(int _num)
        {
            if (IsInputDefined(_num))
            {
                // Compares the exact runtime type, so only a boxed eButton value matches. A key or
                // an analog stored in the same slot returns false here.
                if (m_inputs[_num].GetType() == typeof(GSControlsConfig.eButton))
                {
                    return true;
                }
            }

            return false;
        }

        //--------------------------------------------------------------------------------------
        // IsKey
        //--------------------------------------------------------------------------------------
        public bool IsKey(int _num)
        {
            if (IsInputDefined(_num))
            {
                if (m_inputs[_num].GetType() == typeof(GSControlsConfig.eSBInput))
                {
                    return true;
                }
            }

            return false;
        }

        //--------------------------------------------------------------------------------------
        // IsAnalog
        //--------------------------------------------------------------------------------------
        public bool IsAnalog(int _num)
        {
            if (IsInputDefined(_num))
            {
                if (m_inputs[_num].GetType() == typeof(GSControlsConfig.eAnalogControl))
                {
                    return true;
                }
            }

            return false;
        }

        //--------------------------------------------------------------------------------------
        // GetInputAsButton
        //--------------------------------------------------------------------------------------
        public GSControlsConfig.eButton GetInputAsButton(int _num)
        {
            if (IsButton(_num))
            {
                return (GSControlsConfig.eButton) m_inputs[_num];
            }

            // BUTTON_END is the "no button here" result for undefined, out-of-range and non-button
            // slots alike. Callers compare against it instead of catching an error.
            return GSControlsConfig.eButton.BUTTON_END;
        }

        //--------------------------------------------------------------------------------------
        // GetInputAsKey
        //--------------------------------------------------------------------------------------
        public GSControlsConfig.eSBInput GetInputAsKey(int _num)
        {
            if (IsKey(_num))
            {
                return (GSControlsConfig.eSBInput)m_inputs[_num];
            }

            // SB_KEY_END_MARKER plays the same "no key here" role for this getter.
            return GSControlsConfig.eSBInput.SB_KEY_END_MARKER;
        }

        //--------------------------------------------------------------------------------------
        // GetInputAsAnalog
        //--------------------------------------------------------------------------------------
        public GSControlsConfig.eAnalogControl GetInputAsAnalog(int _num)
        {
            if (IsAnalog(_num))
            {
                return (GSControlsConfig.eAnalogControl)m_inputs[_num];
            }

            // ANALOGCONTROL_END plays the same "no analog here" role for this getter.
            return GSControlsConfig.eAnalogControl.ANALOGCONTROL_END;
        }

        //--------------------------------------------------------------------------------------
        // GetInputString
        //--------------------------------------------------------------------------------------
        public string GetInputString(int _num)
        {
            if (IsInputDefined(_num))
            {
                // The trigger threshold at the same index goes along with the input, which is why
                // the lists must stay aligned. An undefined slot yields null instead of a string.
                return GSInputConverter.GetInputString(m_inputs[_num], m_triggers[_num]);
            }

            return null;
        }

        //--------------------------------------------------------------------------------------
        // Duplicate
        //--------------------------------------------------------------------------------------
        public GSControlInputSet Duplicate()
        {
            // Goes through the copy constructor, so the returned set has its own lists.
            return new GSControlInputSet(this);
        }

        //--------------------------------------------------------------------------------------
        // Clear
        //--------------------------------------------------------------------------------------
        public void Clear()
        {
            // Empties all three lists together so they stay aligned. Afterwards the set has no
            // alternatives and every index reads as undefined.
            m_inputs.Clear();
            m_triggers.Clear();
            m_canModify.Clear();
        }

        //--------------------------------------------------------------------------------------
        // AddUninitializedAlternatives
        //--------------------------------------------------------------------------------------
        public void AddUninitializedAlternatives(int _num, bool _editable)
        {
            // Appends _num null inputs and _num zero triggers after the existing entries. With 2
            // entries and _num 3, indices 2 to 4 become new undefined alternatives.
            m_inputs.AddRange(new object[_num]);
            m_triggers.AddRange(new float[_num]);
            bool[] editableArray = new bool[_num];
            // Unlike the sized constructor, the editable flag of the new slots comes from
            // _editable, so locked alternatives can also be appended.
            for (int i = 0; i < _num; ++i)
            {
                editableArray[i] = _editable;
            }

            m_canModify.AddRange(editableArray);
        }

    }
}
