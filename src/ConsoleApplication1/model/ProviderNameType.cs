namespace ConsoleApplication1.model
{
    /// <summary>
    /// Tipo e nome de um provedor de criptografia (CSP) listado pelo sistema.
    /// </summary>
    public class ProviderNameType
    {
        public ProviderNameType(int tipo, string nome)
        {
            Type = tipo;
            Name = nome;
        }

        public int Type { get; private set; }

        public string Name { get; private set; }
    }
}
