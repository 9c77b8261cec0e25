/*
 * Stand-in for kernel32 on Linux: only GetPrivateProfileString and WritePrivateProfileString,
 * the two INI functions that src/Ini/IniFile.cs calls. Built by gcc into libkernel32.so beside
 * the exe, where Mono finds it for DllImport("kernel32"). A backslash in the path is a separator.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static void caminho(const char *origem, char *destino, size_t tamanho)
{
    size_t i;
    for (i = 0; origem[i] && i + 1 < tamanho; i++)
        destino[i] = origem[i] == '\\' ? '/' : origem[i];
    destino[i] = '\0';
}

static char *le_arquivo(const char *nome)
{
    char arquivo[4096];
    FILE *f;
    long tamanho;
    char *texto;

    caminho(nome, arquivo, sizeof arquivo);
    f = fopen(arquivo, "rb");
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    tamanho = ftell(f);
    fseek(f, 0, SEEK_SET);
    texto = malloc(tamanho + 1);
    tamanho = (long)fread(texto, 1, tamanho, f);
    texto[tamanho] = '\0';
    fclose(f);
    return texto;
}

/* Compares the trimmed text [inicio, fim) with nome, ignoring case. */
static int igual(const char *inicio, const char *fim, const char *nome)
{
    while (inicio < fim && isspace((unsigned char)*inicio))
        inicio++;
    while (fim > inicio && isspace((unsigned char)fim[-1]))
        fim--;
    return (size_t)(fim - inicio) == strlen(nome) && strncasecmp(inicio, nome, fim - inicio) == 0;
}

/*
 * Looks for the key in the section. Returns 1 when found, with the value in [*valor, *fimValor).
 * *fimSecao is where a new key of the section goes (after its last line), or NULL without it.
 * *linhaChave and *fimLinha bound the key's whole line.
 */
static int procura(char *texto, const char *secao, const char *chave, char **valor, char **fimValor,
                   char **fimSecao, char **linhaChave, char **fimLinha)
{
    char *linha = texto;
    int naSecao = 0;

    *fimSecao = NULL;
    while (*linha) {
        char *fim = strchr(linha, '\n');
        char *proxima = fim ? fim + 1 : linha + strlen(linha);
        char *p = linha;
        if (!fim)
            fim = proxima;
        while (p < fim && isspace((unsigned char)*p))
            p++;
        if (p < fim && *p == '[') {
            char *fecha = memchr(p, ']', fim - p);
            naSecao = fecha && igual(p + 1, fecha, secao);
            if (naSecao)
                *fimSecao = proxima;
        } else if (naSecao) {
            char *igualdade = memchr(p, '=', fim - p);
            if (p < fim && *p != ';')
                *fimSecao = proxima;
            if (igualdade && igual(p, igualdade, chave)) {
                char *v = igualdade + 1, *vf = fim;
                while (v < vf && isspace((unsigned char)*v))
                    v++;
                while (vf > v && isspace((unsigned char)vf[-1]))
                    vf--;
                *valor = v;
                *fimValor = vf;
                *linhaChave = linha;
                *fimLinha = proxima;
                return 1;
            }
        }
        linha = proxima;
    }
    return 0;
}

int GetPrivateProfileString(const char *secao, const char *chave, const char *padrao, char *retorno,
                            int tamanho, const char *arquivo)
{
    char *texto = le_arquivo(arquivo);
    char *valor, *fimValor, *fimSecao, *linha, *fimLinha;
    const char *origem = padrao ? padrao : "";
    size_t n;

    if (tamanho <= 0)
        return 0;
    n = strlen(origem);
    if (texto && procura(texto, secao, chave, &valor, &fimValor, &fimSecao, &linha, &fimLinha)) {
        origem = valor;
        n = fimValor - valor;
    }
    if (n > (size_t)tamanho - 1)
        n = tamanho - 1;
    memcpy(retorno, origem, n);
    retorno[n] = '\0';
    free(texto);
    return (int)n;
}

long WritePrivateProfileString(const char *secao, const char *chave, const char *valor, const char *arquivo)
{
    char nome[4096];
    char *texto = le_arquivo(arquivo);
    char *v, *fv, *fimSecao, *linha, *fimLinha;
    FILE *f;

    caminho(arquivo, nome, sizeof nome);
    if (!texto) {
        texto = malloc(1);
        texto[0] = '\0';
    }
    f = fopen(nome, "wb");
    if (!f) {
        free(texto);
        return 0;
    }
    if (procura(texto, secao, chave, &v, &fv, &fimSecao, &linha, &fimLinha)) {
        fwrite(texto, 1, linha - texto, f);
        fprintf(f, "%s=%s\n", chave, valor);
        fputs(fimLinha, f);
    } else if (fimSecao) {
        fwrite(texto, 1, fimSecao - texto, f);
        if (fimSecao > texto && fimSecao[-1] != '\n')
            fputc('\n', f);
        fprintf(f, "%s=%s\n", chave, valor);
        fputs(fimSecao, f);
    } else {
        fputs(texto, f);
        if (*texto && texto[strlen(texto) - 1] != '\n')
            fputc('\n', f);
        fprintf(f, "[%s]\n%s=%s\n", secao, chave, valor);
    }
    fclose(f);
    free(texto);
    return 1;
}
