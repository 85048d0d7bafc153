using System;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange
{
    //Contains some utility methods that are related to the implementation.
    public sealed class ImplementationUtil
    {
        private static ImplementationUtil instance;

        private ImplementationUtil() { }

        public static ImplementationUtil Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ImplementationUtil();
                }
                return instance;
            }
        }

        //Removes unnecessary brackets around an expression.
        //For example the expression ((17 * 3) + 10 != 25) can be reduced to
        //the expression (17 * 3) + 10 != 25. Note that only the outer brackets are removed.
        public void RemoveUnnecessaryBracets(ref string expression)
        {
            //Special case.
            if (expression.Length == 0 || expression[0] != '(' || expression[expression.Length - 1] != ')')
            {
                return;
            }

            int tempLevel = 0;

            for (int i = 0; i < expression.Length; i++)
            {
                if (expression[i] == '(')
                {
                    //Entering a level.
                    tempLevel++;
                }
                else if (expression[i] == ')')
                {
                    //Leaving a level.
                    tempLevel--;
                }

                // If the depth returns to zero before the last character, the first bracket closes
                // early, as in (a) + (b), so the outer brackets must stay.
                if (tempLevel == 0 && i < expression.Length - 1)
                {
                    return;
                }
            }

            //The brackets enclose the whole expression, so remove them.
            if (tempLevel == 0)
            {
                // Reached with depth zero only when the first bracket closes at the last
                // character; unbalanced input is left unchanged. Only one pair is removed per
                // call, so ((a)) becomes (a).
                expression = expression.Substring(1, expression.Length - 2);
            }
        }

        //In a regular expression, some characters are reserved. The reserved characters are:
        //\ ^ $ . | ? * + [ ] ( )  Since we will use these characters in pattern matching, we must be able to escape them.
        public string EscapeReservedRegexCharacters(string pattern)
        {
            // The backslash must stay first: if it were replaced later, it would also double the
            // backslashes already added in front of the other characters.
            string reservedCharacters = "\\^$.|?*+[]()";

            for (int i = 0; i < reservedCharacters.Length; i++)
            {
                pattern = pattern.Replace(reservedCharacters.Substring(i, 1), @"\" + reservedCharacters[i]);
            }

            return pattern;
        }

        //Sets the marker visibility of XOR data gateways to true.
        public void SetXORMarkerVisibility(BPMNDiagram bpmnDiagram)
        {
            // Only XOR data gateways are changed; other elements and other gateway kinds keep
            // their marker setting.
            foreach (BPMNElement element in bpmnDiagram.ElementModel.Elements)
            {
                if (element is BPMNGateway && ((BPMNGateway)element).IsXORDataGateway())
                {
                    element.GetAttributeByName("MarkerVisible").SetBasicTypeAttributeValue(true);
                }
            }
        }
   }
}
