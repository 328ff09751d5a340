/*
 * Loads the metadata of vertically stored tables for a company: tables, fields, associations,
 * indices and scripts. It links them into the static caches on TabelaEntity and CampoEntity, then
 * saves and loads batches and their records against those caches. One shared instance holds a
 * single NHibernate session, opened by ConectarBaseFisica, and the transaction on it. All insert
 * methods write through that session, so ConectarBaseFisica and AbrirTransacao come before them,
 * and AplicarTransacao or CancelarTransacao after. CarregarTabelas(int) must run before the other
 * loaders, because they resolve codes only through the caches it fills.
 */
using System;
using System.Collections.Generic;
using TabelasVerticais.Entity;
using Importador.Common.Sql_Fb_Pg;
using ImportadorDA.Model.Entity;
using System.Data;
using ImportadorDA.Config;
using NHibernate;
using System.Linq;
using TabelasVerticais.API;
using ImportadorDA.NHibernateConfig;
using System.Linq.Expressions;

namespace ImportadorDA.Model
{
	/// <summary>
	/// Query helpers such as SelectSqlNoMap, SelectSqlUniqueResult and MyQuery come from the base
	/// repository, and NewSession is overridden to return sessions from ImportadorSessionFactory.
	/// </summary>
	public class DAWrapperImportador : Importador.Common.RepositoryNHibernate, IProvedorDAO, IDisposable
	{
		#region Variáveis Estatico
		
		/// <summary>
		/// The shared instance, cleared by Dispose so that the next read of Instancia builds a new
		/// one.
		/// </summary>
		private static DAWrapperImportador s_Instancia;
		public static readonly object Sync = new object();
		#endregion
		#region Variaveis

		/// <summary>
		/// The session used by every Inserir method and by the transaction methods; it is null
		/// until ConectarBaseFisica runs and again after DesconectarBaseFisica or Dispose.
		/// </summary>
		volatile ISession m_ConexaoFisica;
		/// <summary>
		/// Set by AbrirTransacao and not cleared after commit or rollback, which is why
		/// TransacaoAtiva checks IsActive as well as null.
		/// </summary>
		volatile ITransaction m_TransacaoFisica;
		#endregion

		#region Construtor

		DAWrapperImportador()
		{
			// A session is opened and disposed at once, so an error from the session factory
			// surfaces on the first read of Instancia.
			using (var session = ImportadorSessionFactory.AbrirSession())
			{
			}
		}

		public static DAWrapperImportador Instancia
		{
			get {
				// The instance is created on the first read, and again after Dispose has set the
				// field back to null.
				if (s_Instancia == null)
					s_Instancia = new DAWrapperImportador();
				return s_Instancia;
			}
		}
		
		public override ISession NewSession
		{
			// Each read opens a new session, separate from m_ConexaoFisica.
			get { return ImportadorSessionFactory.AbrirSession(); }
		}

		bool ConexaoAtiva()
		{
			return m_ConexaoFisica != null && m_ConexaoFisica.IsOpen;
		}


		bool TransacaoAtiva()
		{
			return m_TransacaoFisica != null && m_TransacaoFisica.IsActive;
		}

		public void Dispose()
		{
			// Pending work is rolled back before the session is closed, so anything not committed
			// through AplicarTransacao is discarded.
			if(TransacaoAtiva())
				m_TransacaoFisica.Rollback();
			if(ConexaoAtiva())
				m_ConexaoFisica.Close();
			m_ConexaoFisica = null;
			s_Instancia = null;
		}

		#endregion
		#region Transações

		/// <summary>
		/// Abre uma nova transação
		/// </summary>
		public void AbrirTransacao()
		{
			if (ConexaoAtiva())
			{
				// Without an open session nothing happens, and m_TransacaoFisica keeps whatever
				// transaction it held before.
				m_TransacaoFisica = m_ConexaoFisica.BeginTransaction(IsolationLevel.ReadCommitted);
			}
		}

		/// <summary>
		/// Aplica as alterações realizadas em memória
		/// </summary>
		public void AplicarTransacao()
		{
			if (ConexaoAtiva())
			{
				// Only the session is checked here, so this call must follow AbrirTransacao on the
				// same session.
				m_TransacaoFisica.Commit();
			}
		}

		/// <summary>
		/// Cancelas as alterações realizadas em memória
		/// </summary>
		public void CancelarTransacao()
		{
			if ( ConexaoAtiva() && TransacaoAtiva() )
			{
				m_TransacaoFisica.Rollback();
			}
		}
		
		/// <summary>
		/// Cancela as alterações realizadas em memória e abre uma nova transação
		/// </summary>
		public void ReiniciarTransacao()
		{
			// Both steps check the session first, so with no open session neither one does
			// anything.
			CancelarTransacao();
			AbrirTransacao();
		}
		#endregion

		#region Métodos

		/// <summary>
		/// The query gives one row per field, with its table's columns repeated on every row; rows
		/// sharing a table code are folded into one TabelaEntity through cacheTabelas, and fields
		/// are added in row order.
		/// </summary>
		public List<TabelaEntity> CarregarTabelas( int empresa )
		{
			
			var tabelas = SelectSqlNoMap<ImportadorTabelas>(Sql_Fb_Pg_Import.ImportadorTabelas.Sql, new { empresa }).ToList();
			var retorno = new List<TabelaEntity>();
			var cacheTabelas = new Dictionary<int, TabelaEntity>();

			TabelaEntity.ReiniciarCache();
			CampoEntity.ReiniciarCache();
			
			foreach (var tabela in tabelas)
			{
				if (!cacheTabelas.TryGetValue(tabela.codigo, out var t))
				{
					t = new TabelaEntity(){
						Codigo = tabela.codigo,
						Descricao = tabela.descricao,
						Fisica = tabela.fisica == "T",
						CodigoTipo = tabela.codigo_tipo,
						Campos = new List<CampoEntity>()
					};
					cacheTabelas[t.Codigo] = t;
					retorno.Add(t);
					TabelaEntity.Cache[t.Codigo] = t;
					TabelaEntity.Tabelas.Add(t);
				}
				
				var campo = new CampoEntity();
				campo.Codigo = tabela.codigo_campo;
				campo.Descricao = tabela.descricao_campo;
				campo.NomeAmigavel = tabela.nome_amigavel;
				campo.TipoCampo = (TiposCampo)tabela.codigo_campo_tipo;
				// Maps the logical field type to a storage type; for example, ListaPesquisaCodigo
				// gives Inteiro and ListaSelecaoNumerica gives Data. A type not listed leaves
				// TipoFisicoCampo at whatever value it already had.
				switch (campo.TipoCampo)
				{
					case TiposCampo.ListaPesquisaCodigo:
					case TiposCampo.ListaPesquisaDescricao :
						campo.TipoFisicoCampo = TiposFisicosCampo.Inteiro;
						break;
					case TiposCampo.ListaSelecao:
					case TiposCampo.ListaSelecaoNumerica:
					case TiposCampo.ListaSelecaoCondicional:
						campo.TipoFisicoCampo = TiposFisicosCampo.Data;
						break;
					case TiposCampo.Numerico:
					case TiposCampo.ListaPesquisaCoordenada:
						campo.TipoFisicoCampo = TiposFisicosCampo.Numero;
						break;
					case TiposCampo.Texto:
					case TiposCampo.TextoNaoConvertivel:
					case TiposCampo.Complemento:
					case TiposCampo.Justificativa:
					case TiposCampo.TextoEditavel:
						campo.TipoFisicoCampo = TiposFisicosCampo.Texto;
						break;
				}
				campo.Mascara = tabela.mascara;
				// A null size becomes 0.
				campo.Tamanho = tabela.tamanho.HasValue ? tabela.tamanho.Value : 0;
				campo.Script = tabela.script;
				campo.Tabela = t;
				campo.Obrigatorio = tabela.obrigatorio == "T";
				campo.Visivel = tabela.visivel == "T";
				campo.Exclusivo = tabela.exclusivo == "T";
				campo.Label = tabela.label == "T";

				// The field cache is keyed by field code across all tables, so a repeated code
				// replaces the earlier cache entry, while both fields stay in their tables'
				// Campos.
				CampoEntity.Cache[campo.Codigo] = campo;
				t.Campos.Add(campo);
				if (campo.Obrigatorio)
					t.CamposObrigatorios.Add(campo);
			}
			return retorno;
		}

		public List<AssociacaoTabelaEntity> CarregarAssociacoes(int empresa)
		{
			// Table and field codes are resolved through the caches that CarregarTabelas(int)
			// filled.
			var associacoes = SelectSqlNoMap<ImportadorAssociacoes>( Sql_Fb_Pg_Import.ImportadorAssociacoes.Sql, new { empresa }).ToList();
			var retorno = new List<AssociacaoTabelaEntity>();
			foreach (var associacao in associacoes)
			{
				// Only the two table codes are checked; the field codes below are read straight
				// from CampoEntity.Cache, so a missing field code throws KeyNotFoundException.
				if (!TabelaEntity.Cache.ContainsKey(associacao.codigo_tabela_pai) || !TabelaEntity.Cache.ContainsKey( associacao.codigo_tabela_filho))
				{
					// terá sido apagado a tabela, ignora associação
					continue;
				}
				var a = new AssociacaoTabelaEntity();
				a.Codigo = associacao.codigo;
				a.TabelaPai = TabelaEntity.Cache[associacao.codigo_tabela_pai];
				a.CampoPai = CampoEntity.Cache[associacao.codigo_campo_pai];
				a.TabelaFilho = TabelaEntity.Cache[associacao.codigo_tabela_filho];
				a.CampoFilho = CampoEntity.Cache[associacao.codigo_campo_filho];
				// Each association is linked on both tables and both fields. Filhos receives the
				// child table once per association, so two associations between the same pair add
				// it twice.
				a.TabelaPai.AssociacoesPai.Add(a);
				a.TabelaFilho.AssociacoesFilho.Add(a);
				a.CampoFilho.AssociacoesFilho.Add(a);
				a.CampoPai.AssociacoesPai.Add(a);
				a.TabelaPai.Filhos.Add(a.TabelaFilho);
				retorno.Add(a);
			}
			return retorno;
		}
		
		/// <summary>
		/// One row per field of an index, and rows are grouped by codigo_indice. Each index object
		/// is added to the result once, with all its fields.
		/// </summary>
		public List<IndiceTabelaEntity> CarregarIndices(int empresa)
		{
			var indices = SelectSqlNoMap<ImportadorIndices>( Sql_Fb_Pg_Import.ImportadorIndices.Sql, new { empresa }).ToList();
			var cache = new Dictionary<int, IndiceTabelaEntity>();
			var retorno = new List<IndiceTabelaEntity>();
			foreach (var indice in indices)
			{
				// Unlike associations, both the table and the field are checked before use.
				if (!TabelaEntity.Cache.ContainsKey(indice.codigo_tabela) || !CampoEntity.Cache.ContainsKey(indice.codigo_campo))
				{
					// terá sido apagado a tabela, ignora associação
					continue;
				}
				if (!cache.TryGetValue(indice.codigo_indice, out var i))
				{
					i = new IndiceTabelaEntity();
					i.Codigo = indice.codigo_indice;
					i.Campos = new List<CampoEntity>();
					i.Tabela = TabelaEntity.Cache[indice.codigo_tabela];
					i.Tabela.Indices.Add(i);
					cache[i.Codigo] = i;
					retorno.Add(i);
				}
				// Fields are added in the order the query returns their rows.
				i.Campos.Add(CampoEntity.Cache[indice.codigo_campo]);
			}
			return retorno;
		}
		
		public List<ScriptEntity> CarregarScripts(int empresa)
		{
			var scripts = SelectSqlNoMap<ImportadorScripts>( Sql_Fb_Pg_Import.ImportadorScripts.Sql, new { empresa }).ToList();
			var retorno = new List<ScriptEntity>();
			foreach (var script in scripts)
			{
				// A null codigo_tabela makes .Value throw InvalidOperationException.
				if (!TabelaEntity.Cache.ContainsKey(script.codigo_tabela.Value))
				{
					// terá sido apagado, ignora associação
					continue;
				}
				var a = new ScriptEntity();
				a.Codigo = script.codigo;
				// Script text is stored as bytes and decoded as UTF-8; a null value gives an empty
				// string.
				a.Script = script.script == null ? string.Empty : System.Text.Encoding.UTF8.GetString( script.script );
				a.Tabela = TabelaEntity.Cache[script.codigo_tabela.Value];
				a.Tabela.Scripts.Add(a);
				retorno.Add(a);
			}
			return retorno;
		}


		public void InserirRegistro(RegistroHorizontalEntity registro)
		{
			// Records of a physical table become one INSERT row; other tables store one entity per
			// field.
			if (registro.Tabela.Fisica)
			{
				InserirRegistroTabelaFisica(registro);
				return;
			}
			
			// Each field keeps the code the controller gave it: the first field's code is the
			// group code, and the details' codigo_pk_pai point at those codes.
			foreach (var registroCampo in registro.Registros)
			{
				m_ConexaoFisica.Save(registroCampo.Entidade, ((ImportadorEntidade)registroCampo.Entidade).Codigo);
			}
		}

		public void InserirTabelaRepositorio(ImportadorEntidade TabelaRepositorio)
		{
			// Like the other Inserir methods and SalvarIndices, this writes through
			// m_ConexaoFisica and throws NullReferenceException if ConectarBaseFisica has not run.
			m_ConexaoFisica.Save(TabelaRepositorio);
		}
		
		public void InserirForma(ImportadorForma forma)
		{
			m_ConexaoFisica.Save(forma);
		}
		public void InserirLinha(ImportadorLinha linha)
		{
			m_ConexaoFisica.Save(linha);
		}
		public void InserirLinhaEnlace(ImportadorLinhaEnlace enlace)
		{
			m_ConexaoFisica.Save(enlace);
		}
		public void InserirLinhaEnlaceItinerario(ImportadorLinhaEnlaceItinerario itinerario)
		{
			m_ConexaoFisica.Save(itinerario);
		}
		
		public void InserirRepositorioForma(ImportadorRepositorioForma repositorioForma)
		{
			m_ConexaoFisica.Save(repositorioForma);
		}
		public void SalvarIndices(List<IndiceRegistroEntity> indices)
		{
			foreach (var i in indices)
			{
				var r = i.Registro;
				var entidade = (ImportadorIndicesRegistro)i.Entidade;
				entidade.apagado = "F";
				// A CodigoControle of 0, a negative value or null all store null here.
				entidade.codigo_controle = r.CodigoControle > 0 ? r.CodigoControle : null;
				entidade.codigo_grupo = r.CodigoGrupo;
				// Each row is marked not deleted with "F" and takes its index, table, group and
				// value from the index entry and its record.
				entidade.codigo_indice = i.Indice.Codigo;
				entidade.codigo_tabela = i.Indice.Tabela.Codigo;
				entidade.indice = i.Valor;
				m_ConexaoFisica.Save(entidade);                 
			}
		}
		public int ProximoCodigo(string sequencia)
		{
			// The sequence name is placed into the SQL template with String.Format, and the single
			// result is converted to int.
			var sqlNext = String.Format(IncrementaSequence_Generator.Sql, sequencia);
			return Convert.ToInt32(SelectSqlUniqueResult(sqlNext, null));
		}

		public LoteEntity InserirNovoLote(int chaveEstrangeira, char status)
		{
			var lote = new ImportadorControle();
			lote.Apagado = "F";
			lote.Lote = chaveEstrangeira;
			lote.Status = status.ToString();
			lote.Vigencia_Ate = DateTime.Now;
			lote.Vigencia_De = DateTime.Now;
			lote.Codigo_Empresa = Configuracao.CodigoEmpresa;
			lote.Codigo_Empresa_Planejamento = Configuracao.CodigoEmpresa_Planejamento;
			// The next value of the batch sequence is passed to Save as the identifier. Both
			// validity dates are set to the current time.
			m_ConexaoFisica.Save(lote, ProximoCodigo(Sql_Fb_Pg_Import.ImportadorControle.Increment));
			
			var l = new LoteEntity();
			l.ChaveEstrangeira = chaveEstrangeira;
			// lote.Codigo is read only after Save, once the identifier has been given to the
			// entity.
			l.Codigo = lote.Codigo;
			// The status char is cast to byte and then to the enum; for example, 'A' gives 65.
			l.Status = (StatusLote)(byte)status;
			return l;
		}

		public void AssociarTabelasLote(LoteEntity lote, List<TabelaEntity> tabelas)
		{
			foreach (var tabela in tabelas)
			{
				var x = new ImportadorTabelasControle(); 
				x.codigo_controle = lote.Codigo;
				x.codigo_tabela = tabela.Codigo;
				// One link row is saved for each table, all pointing at the batch code.
				m_ConexaoFisica.Save(x);
			}
		}
		
		public LoteEntity CarregarLote(int codigoLote)
		{
			// Only Lote is filtered in the query; the two company filters are applied in memory,
			// and the first remaining match is used.
			var lotes = MyQuery<ImportadorControle>(x => x.Lote == codigoLote);
			lotes = lotes.Where(x => x.Codigo_Empresa == Configuracao.CodigoEmpresa).ToList();
			lotes = lotes.Where(x => x.Codigo_Empresa_Planejamento == Configuracao.CodigoEmpresa_Planejamento).ToList();
			if (lotes.Count == 0)
				return null;
			
			var lote = new LoteEntity();
			lote.ChaveEstrangeira = lotes[0].Lote.HasValue ? lotes[0].Lote.Value : 0;
			lote.Codigo = lotes[0].Codigo;
			try {
				// The first character of Status gives the enum value; a null or empty Status
				// throws, and the error is swallowed, so Status keeps its default.
				lote.Status = (StatusLote)(byte)lotes[0].Status[0];
			} catch
			{}
			return lote;
		}

		public List<RegistroHorizontalEntity> CarregarRegistros(int chaveEstrangeira)
		{
			// One row per stored field value; rows with the same Codigo_Grupo form one record.
			var registros = SelectSqlNoMap<ImportadorEntidade>(Sql_Fb_Pg_Import.ImportadorEntidade.Sql, new { chaveEstrangeira }).ToList();
			
			// A per-table lookup of field codes, built from TabelaEntity.Tabelas, so each row's
			// field is resolved within its own record's table.
			var cache = new Dictionary<TabelaEntity, Dictionary<int, CampoEntity>>();
			foreach (var tabela in TabelaEntity.Tabelas)
			{
				var campos = new Dictionary<int, CampoEntity>();
				cache[tabela] = campos;
				foreach (var campo in tabela.Campos)
				{
					campos[campo.Codigo] = campo;
				}
			}

			var cache2 = new Dictionary<int, RegistroHorizontalEntity>();
			var retorno = new List<RegistroHorizontalEntity>();
			
			foreach (var registro in registros)
			{
			        try {
				RegistroHorizontalEntity re;
				// A null Codigo_Grupo, Codigo_Tabela or Codigo_Campo makes .Value throw.
				if (!cache2.TryGetValue(registro.Codigo_Grupo.Value, out re))
				{
					re = new RegistroHorizontalEntity();
					re.Tabela = TabelaEntity.Cache[registro.Codigo_Tabela.Value];
					re.CodigoGrupo = registro.Codigo_Grupo.Value;
					re.CodigoControle = registro.Codigo_Controle.HasValue ? registro.Codigo_Controle.Value : 0;
					cache2[registro.Codigo_Grupo.Value] = re;
					retorno.Add(re);
				}
				// A field code that is not in the record's table throws KeyNotFoundException, and
				// the catch below rethrows it.
				var campo = cache[re.Tabela][registro.Codigo_Campo.Value];
				
				var rc = new RegistroCampoEntity();
				rc.Campo = campo;
				rc.Registro = re;
				rc.Entidade = registro;
				rc.Novo = false;
				// The value comes from rc.Valor once Entidade is set. It is stored under three
				// keys: the field code as a string through the indexer, the field description, and
				// the field code.
				var valor = rc.Valor;
				re[registro.Codigo_Campo.Value.ToString()] = valor;
				re.ValoresNome[campo.Descricao] = valor;
				re.ValoresCodigo[campo.Codigo] = valor;
				
				re.Registros.Add(rc);
			        } catch
			        {
			        	throw;
			        }
			}
			// verifica se realmente tem todos os registros
			// pode ser que a abertura do lote tenha manipulado os dados               
			foreach (var r in retorno)
			{
				// Fills the gaps. For example, if a table has fields 10, 11 and 12 and only 10 and
				// 12 were stored, a placeholder for 11 is added at the end with entity Codigo 0
				// and Novo true.
				foreach (var campo in r.Tabela.Campos)
				{
					// This is a linear scan, so the cost per record is the number of fields times
					// the number of stored rows.
					if (!r.Registros.Any( x => x.Campo.Codigo == campo.Codigo))
					{
						// Faltou o registro no banco de dados, cria um novo campo
						var rc = new RegistroCampoEntity();
						rc.Campo = campo;
						rc.Registro = r;
						rc.Entidade = new ImportadorEntidade(){ Codigo = 0 };
						rc.Novo = true;
						// A missing field gets an empty string through the indexer but null in the
						// name and code dictionaries.
						r[campo.Codigo.ToString()] = string.Empty;
						r.ValoresNome[campo.Descricao] = null;
						r.ValoresCodigo[campo.Codigo] = null;
						r.Registros.Add(rc);
					}
				}
			}

			return retorno;
		}
		
		public List<TabelaEntity> CarregarTabelas(LoteEntity lote)
		{
			Logger.Start( this, "CarregarTabelas(" + lote.Codigo + ", " + lote.ChaveEstrangeira + ")" );
			try
			{
				// Every linked table code must already be in TabelaEntity.Cache, or the lookup
				// below throws KeyNotFoundException.
				var tabelasControle = SelectSqlNoMap<ImportadorTabelasLote>(Sql_Fb_Pg_Import.ImportadorTabelasLote.Sql, new { lote.Codigo }).ToList();
				var tabelas = new List<TabelaEntity>();
				foreach (var tabelaControle in tabelasControle)
				{
					Logger.Debug("Localizou tabela "+ tabelaControle.codigo_tabela + " no lote.");
					tabelas.Add( TabelaEntity.Cache[tabelaControle.codigo_tabela.Value] );
				}
				return tabelas;
			} finally
			{
				Logger.End();
			}
		}
		
		public LoteEntity CarregarLote(int codigoLote, bool codigoDalnolia)
		{
			// codigoDalnolia becomes the parameter codigoinlog, 1 for true and 0 for false. Only
			// CodigoEmpresa is filtered here, not the planning company used by the other overload.
			var registros = SelectSqlNoMap<ImportadorLote>(Sql_Fb_Pg_Import.ImportadorLote.Sql, new { codigoinlog = codigoDalnolia?1:0, codigo = codigoLote, codigo_empresa = Configuracao.CodigoEmpresa }).ToList();
			if (registros.Count == 0)
				return null;
			
			var lote = new LoteEntity();
			lote.ChaveEstrangeira = registros[0].lote.HasValue ? registros[0].lote.Value : 0;
			lote.Codigo = registros[0].codigo;
			try
			{
				lote.Status = (StatusLote)(byte)registros[0].status[0];
			} catch {}
			
			return lote;
		}

		public ImportadorEntidade BuscarTerminais(int codigotabela, int codigocampo, string codigoTerminal)
		{
			return SelectSqlUniqueResult<ImportadorEntidade>(Sql_Fb_Pg_Import.ImportadorTerminaisData.Sql, new { codigoTabela = codigotabela, codigoCampo = codigocampo, codigoTerminal });
		}
		
		public int BuscarCodigoGrupoTerminal(int codigoTabela, int codigoCampo, string codigoTerminal)
		{
			return Convert.ToInt32( SelectSqlUniqueResult(Sql_Fb_Pg_Import.ImportadorTerminaisData.SqlCodigoGrupo, new { codigoTabela, codigoCampo, codigoTerminal }) );
		}

		public List<LoteEntity> CarregarLotes(DateTime data)
		{
			// The range runs from midnight of the given day to midnight of the next day; for
			// example, a time of 14:30 becomes that day's 00:00 through the next day's 00:00.
			var lotes = SelectSqlNoMap<ImportadorLotesData>(Sql_Fb_Pg_Import.ImportadorLotesData.Sql, new { codigo_empresa = Configuracao.CodigoEmpresa, datainicial = data.Date, datafinal = data.Date.AddDays(1) }).ToList();
			var retorno = new List<LoteEntity>();
			if (lotes.Count == 0)
				return retorno;
			foreach (var lote in lotes)
			{
				var loteEntity = new LoteEntity();
				loteEntity.ChaveEstrangeira = lote.LOTE.HasValue ? lote.LOTE.Value : 0;
				loteEntity.Codigo = lote.CODIGO;
				try {
					// An empty or null STATUS throws, and the error is swallowed, leaving Status
					// at its default.
					loteEntity.Status = (StatusLote)(byte)lote.STATUS[0];
				} catch {}
				retorno.Add(loteEntity);
			}
			return retorno;
		}
		
		public void ConectarBaseFisica(string connString)
		{
			// Any previous session is closed first, so at most one session is held.
			DesconectarBaseFisica();
			
			m_ConexaoFisica = ImportadorSessionFactory.AbrirSession();
			// FlushMode.Always flushes pending saves before each query on this session, so later
			// SQL on it sees rows saved earlier.
			m_ConexaoFisica.FlushMode = FlushMode.Always;
		}
		
		public void DesconectarBaseFisica()
		{
			if (m_ConexaoFisica != null)
			{
				try {
					// Errors while closing are ignored, and the field is cleared either way.
					m_ConexaoFisica.Close();
				} catch {}//Erro para fechar a session mestre
				m_ConexaoFisica = null;
			}
		}

		
		#endregion
		
		#region Metodos Privados

		
		/// <summary>
		/// Builds one INSERT into the table named Descricao + "__" + CodigoTipo, with one column
		/// Descricao + "__C" per field. For example, with control 7 and two fields, the first null
		/// and the second "5", the values become (7,null,:p0).
		/// </summary>
		private void InserirRegistroTabelaFisica(TabelasVerticais.Entity.RegistroHorizontalEntity registro)
		{
			var txtInsert = new System.Text.StringBuilder();
			var campos = new System.Text.StringBuilder();
			var valores = new System.Text.StringBuilder();
			var parametros = new List<object>();
			txtInsert.Append("INSERT INTO ");
			txtInsert.Append(registro.Tabela.Descricao + "__" + registro.Tabela.CodigoTipo);
			
			txtInsert.Append("(");
			campos.Append("CODIGO_CONTROLE");
			// The control code is written into the SQL text itself; field values that are not null
			// are bound as parameters p0, p1 and so on, in field order.
			if (registro.CodigoControle.HasValue && registro.CodigoControle.HasValue)
				valores.Append(registro.CodigoControle.Value);
			else
				valores.Append("null");
			foreach (var rc in registro.Registros)
			{
				campos.Append("," + rc.Campo.Descricao + "__C");
				if (rc.Valor != null)
				{
					object valor;
					switch (rc.Campo.TipoCampo)
					{
						case TiposCampo.ListaSelecao:
							// Only the date part is kept.
							valor = DateTime.Parse(rc.Valor).Date;
							break;
						case TiposCampo.ListaSelecaoCondicional:
							var data = DateTime.Parse(rc.Valor);
							// Trims to whole seconds, so 10:15:30.75 becomes 10:15:30.
							valor = data.AddTicks(-(data.Ticks % TimeSpan.TicksPerSecond));
							break;
						case TiposCampo.Numerico:
							// Turns a decimal comma into a point, so "3,5" is sent as "3.5".
							valor = rc.Valor.Replace(',', '.');
							break;
						default:
							valor = rc.Valor;
							break;
					}
					valores.Append(",:p" + parametros.Count);
					parametros.Add(valor);
				}
				else
					valores.Append(",null");
			}
			txtInsert.Append(campos);
			txtInsert.Append(") VALUES (");
			txtInsert.Append(valores);
			txtInsert.Append(");");
			
			var comando = m_ConexaoFisica.CreateSQLQuery(txtInsert.ToString());
			for (int i = 0; i < parametros.Count; i++)
				comando.SetParameter("p" + i, parametros[i]);
			comando.ExecuteUpdate();
		}
		#endregion

		#region Tabelas Físicas

		/// <summary>
		/// Gathers rows only from the tables flagged Fisica that are linked to the batch. The batch
		/// is looked up with the second CarregarLote overload, so chaveEstrangeira is passed to it
		/// as codigoLote with codigoDalnolia set to 1.
		/// </summary>
		public List<TabelasVerticais.Entity.RegistroHorizontalEntity> CarregarRegistrosTabelaFisica( int chaveEstrangeira )
		{
			Logger.Start( this, "CarregarRegistrosTabelaFisica(" + chaveEstrangeira + ")" );
			try
			{
				var lote = CarregarLote(chaveEstrangeira, true);
				// A code with no batch has no rows.
				var tabelas = lote == null ? new List<TabelaEntity>() : CarregarTabelas(lote);
				var resultado = new List<TabelasVerticais.Entity.RegistroHorizontalEntity>();
				foreach (var tabela in tabelas)
				{
					// Tables linked to the batch that are not flagged Fisica are skipped.
					if ( tabela.Fisica )
						resultado.AddRange(CarregarTabelaFisica(tabela, lote));
				}
				return resultado;
			} finally
			{
				Logger.End();
			}
		}

		/// <summary>
		/// Reads one batch's rows from the physical table, named Descricao + "__" + CodigoTipo.
		/// Each field is read from column Descricao + "__C", in the order of tabela.Campos. For
		/// example, table "LINHA" with CodigoTipo 3 and field "NOME" gives SELECT CODIGO,
		/// CODIGO_CONTROLE,NOME__C FROM LINHA__3. A null lote reads every row (reference tables).
		/// </summary>
		public List<TabelasVerticais.Entity.RegistroHorizontalEntity> CarregarTabelaFisica( TabelasVerticais.Entity.TabelaEntity tabela, LoteEntity lote )
		{
			Logger.Start( this, "CarregarTabelaFisica(" + tabela.Codigo + ", " + (lote == null ? "null" : lote.Codigo.ToString()) + ")" );
			try
			{
				var retorno = new List<RegistroHorizontalEntity>();
				System.Text.StringBuilder sb = new System.Text.StringBuilder("SELECT CODIGO, CODIGO_CONTROLE");
				foreach (var campo in tabela.Campos)
				{
					sb.Append(",");
					sb.Append(campo.Descricao + "__C");
				}
				sb.Append(" FROM ");
				sb.Append(tabela.Descricao + "__" + tabela.CodigoTipo);
				if (lote != null) sb.Append(" WHERE CODIGO_CONTROLE=" + lote.Codigo );
				sb.Append(" ORDER BY CODIGO " );
				

				// The read uses its own session, not m_ConexaoFisica, and disposes it before
				// returning.
				using (var session = ImportadorSessionFactory.AbrirSession())
				{
					var query = session.CreateSQLQuery(sb.ToString());
					var resultados = query.List();
			
					for (int i = 0; i < resultados.Count; i++)
					{
						// Columns are positional: 0 is CODIGO, 1 is CODIGO_CONTROLE, and field
						// values start at 2 in tabela.Campos order, the same order used to build
						// the SELECT.
						object[] row = (object[])resultados[i];
						
						var registro = new RegistroHorizontalEntity();
						registro.CodigoGrupo = Convert.ToInt32(row[0]);
						registro.CodigoControle = Convert.ToInt32(row[1]);
						var j = 2;
						foreach (var campo in tabela.Campos)
						{
							var rc = new RegistroCampoEntity();
							rc.Campo = campo;
							rc.Registro = registro;
							// Convert.ToString turns a null column into an empty string.
							var s = Convert.ToString( row[j++] );
							rc.Valor = s;
							registro.Registros.Add(rc);
							registro.ValoresNome[campo.Descricao] = s;
							registro.ValoresCodigo[campo.Codigo] = s;
						}
						retorno.Add(registro);
					}
				}
				return retorno;
			} finally
			{
				Logger.End();
			}
		}
		
		
		/// <summary>
		/// The same read as CarregarTabelaFisica, except that lote must not be null, since its
		/// Codigo is dereferenced. There is also no ORDER BY, so rows come back in whatever order
		/// the database returns them.
		/// </summary>
		public List<TabelasVerticais.Entity.RegistroHorizontalEntity> CarregarTabelaFisica_v1( TabelasVerticais.Entity.TabelaEntity tabela, LoteEntity lote )
		{
			// The log label is the same as CarregarTabelaFisica's, so entries from the two methods
			// look alike.
			Logger.Start( this, "CarregarTabelaFisica(" + tabela.Codigo + ", " + lote.Codigo + ")" );
			try
			{
				var retorno = new List<RegistroHorizontalEntity>();
				System.Text.StringBuilder sb = new System.Text.StringBuilder("SELECT CODIGO, CODIGO_CONTROLE");
				foreach (var campo in tabela.Campos)
				{
					sb.Append(",");
					sb.Append(campo.Descricao + "__C");
				}
				sb.Append(" FROM ");
				sb.Append(tabela.Descricao + "__" + tabela.CodigoTipo);
				sb.Append(" WHERE CODIGO_CONTROLE=" + lote.Codigo);
				
				using (var session = ImportadorSessionFactory.AbrirSession())
				{
					var query = session.CreateSQLQuery(sb.ToString());
					var resultados = query.List();
			
					for (int i = 0; i < resultados.Count; i++)
					{
						object[] row = (object[])resultados[i];
						// One record per row.
						var registro = new RegistroHorizontalEntity();
						registro.CodigoGrupo = Convert.ToInt32(row[0]);
						registro.CodigoControle = Convert.ToInt32(row[1]);
						var k = 2;
						foreach (var campo in tabela.Campos)
						{
							var rc = new RegistroCampoEntity();
							rc.Campo = campo;
							rc.Registro = registro;
							var s = Convert.ToString( row[k++] );
							rc.Valor = s;
							registro.Registros.Add(rc);
							registro.ValoresNome[campo.Descricao] = s;
							registro.ValoresCodigo[campo.Codigo] = s;
						}
						retorno.Add(registro);
					}
				}
				return retorno;
			} finally
			{
				Logger.End();
			}
		}
		#endregion
	}
}
