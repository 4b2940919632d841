namespace SolriLix.Series
{
    /// <summary>
    /// Stocke le contexte de recherche de traits, composants, séries, radicaux, etc.
    /// </summary>
    internal class WiegerSeriesContext
    {
        /// <summary>
        /// Stocke la chaîne de caractères «query» associée au caractère actif.
        /// </summary>
        public string m_query;

        /// <summary>
        /// Met à jour le contexte avec la chaîne de caractères passée en paramètre.
        /// </summary>
        /// <param name="query">Chaîne de caractères.</param>
        public void Update(string query)
        {
            // Callers must call IsValidData before Update, since Update replaces the stored query.
            this.m_query = query;
        }

        /// <summary>
        /// Renvoie une valeur indiquant si la chaîne passée en paramètre est la même que la chaîne stockée dans le contexte.
        /// </summary>
        /// <param name="query">Chaîne de caractères.</param>
        /// <returns>La valeur <see langword="true"/> si la chaîne est la même que la chaîne stockée dans le contexte, sinon <see langword="false"/>.</returns>
        public bool IsValidData(string query)
        {
            // Plain string equality: a null query matches the initial state, so the first null
            // query counts as unchanged.
            return this.m_query == query;
        }
    }
}
