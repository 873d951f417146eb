namespace SELRANEX.Net.DependencyServices {
    /// <summary>
    /// Provides a <see cref="double"/> with the estimated width of the input string. Should only be used while <see cref="LayoutManagment.ButtonDimensions"/> is the only option available and native codes cannot be used.
    /// </summary>   
    public interface ICalculateButtonWidth {
        /// <summary>
        /// Provides a <see cref="double"/> with the estimated width of the input string. Should only be used while <see cref="LayoutManagment.ButtonDimensions"/> is the only option available and native codes cannot be used.
        /// </summary>
        /// <param name="preferredString">The string to calculate the width of the output</param>
        /// <param name="fontSize">The font-size of the input string. Important for the measure</param>
        /// <param name="isItalic">Checks if the font is in italic or not. Important for the measure</param>
        double CalculateWidth(string preferredString, double? fontSize, bool isItalic);
    }
}
