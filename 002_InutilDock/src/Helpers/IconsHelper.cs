using InutilDock.Forms;
using InutilDock.Models;

namespace InutilDock.Helpers
{
	public class IconsHelper
	{
		private Form _form;
		private List<PictureBox> _iconos = new();
		public CustomBackground? _background;
		private DockConfig _config;
		private int _defaultSize;
		private int _hoverSize;
		private int _animFrames;
		private int _espaciado;
		private bool _iconosVisibles;
		private int _milisegundosInactividad;
		private PictureBox? _currentHovered = null;
		private PictureBox? _currentlyEnlarged = null;
		private System.Windows.Forms.Timer _hoverCheckTimer = new();
		private Point _origen;
		private bool _enAnimacion = false;
		private HashSet<string> _rutasCargadas = new(StringComparer.OrdinalIgnoreCase);
		private HashSet<string> _tooltipsCargados = new(StringComparer.OrdinalIgnoreCase);
		private int ZoomAnimacion = 22;
		private System.Windows.Forms.Timer _mouseCheckTimer = new();
		private int _margenActivacion = 4;
		private bool _dockVisible = true;
		private Dictionary<PictureBox, string> _rutaPorIcono = new();
		private Dictionary<PictureBox, Action> _accionesPersonalizadas = new();
		private Dictionary<PictureBox, System.Drawing.Image> _imagenOriginalPorIcono = new();
		private System.Windows.Forms.Timer _autoHideTimer = new();
		private Screen _screenToShow;
		public int CantidadIconos => _iconos.Count;

		public IconsHelper(
			Form form,
			System.Windows.Forms.Screen actualScreen,
			DockConfig externalConfig)
		{
			_form = form;
			_config = externalConfig;
			_screenToShow = actualScreen;


			_defaultSize = externalConfig.IconWidth;
			_hoverSize = externalConfig.IconWidth + externalConfig.IconPadding;
			_espaciado = externalConfig.IconSpacing;
			_iconosVisibles = externalConfig.BarraActiva;
			_milisegundosInactividad = externalConfig.BarraAutoHideSegundos * 1000;
			_origen = new Point(0, 0);

			// Timer de hover más rápido (30ms = 33 FPS)
			_hoverCheckTimer.Interval = 30;
			_hoverCheckTimer.Tick += (s, e) => VerificarHover();
			_hoverCheckTimer.Start();

			_autoHideTimer.Interval = _milisegundosInactividad;
			_autoHideTimer.Tick += (s, e) => OcultarIconos();
			_autoHideTimer.Start();

			// Timer más frecuente para detectar posición del mouse (80ms)
			_mouseCheckTimer.Interval = 80;
			_mouseCheckTimer.Tick += (s, e) => VerificarPosicionMouse();
			_mouseCheckTimer.Start();
		}

		public void LimpiarSinMover()
		{
			foreach (PictureBox pic in _iconos)
			{
				_form.Controls.Remove(pic);
				pic.Image?.Dispose();
				pic.Dispose();
			}
			_iconos.Clear();
			_rutaPorIcono.Clear();
			_accionesPersonalizadas.Clear();
			_imagenOriginalPorIcono.Clear();
			_rutasCargadas.Clear();
			_tooltipsCargados.Clear();
		}

		public async Task Limpiar()
		{
			// Limpiar listas de control de duplicados
			_rutasCargadas.Clear();
			_tooltipsCargados.Clear();

			foreach (PictureBox pic in _iconos)
			{
				_form.Controls.Remove(pic);
				pic.Image?.Dispose();
				pic.Dispose();
			}
			_iconos.Clear();
			_rutaPorIcono.Clear();
			_accionesPersonalizadas.Clear();
			_imagenOriginalPorIcono.Clear();
			RecalcularLayout();
			ActualizarTamañoBarra();
			ReposicionarIconos();
			await SetCenterScreen();
		}

		public void RecalcularLayout()
		{
			ReposicionarIconos();

			int dockH = _config.PaddingTop + _defaultSize + _config.PaddingBottom;

			// Actualiza el tamaño del background para que respete la altura nueva
			FormBackgroundHelper.EstablecerTamaño(_form, _form.Width, dockH);
			ActualizarTamañoBarra();
		}


		/// <summary>
		/// Calcula el ancho necesario de la barra basándose en la cantidad de iconos y sus márgenes.
		/// </summary>
		public int CalcularAnchoNecesario(int count)
		{
			if (count == 0)
				return _config.MarginX * 2 + _defaultSize;
			int total = count * _defaultSize + (count - 1) * _espaciado;
			return total + _config.MarginX * 2;
		}

		/// <summary>
		/// Ajusta el tamaño de la barra (ancho y alto) según los iconos añadidos o eliminados.
		/// </summary>
		private void ActualizarTamañoBarra()
		{
			int count = _iconos.Count;
			if (count == 0) count = 1; // Evita ancho ~0, usa el tamaño de un icono mínimo

			// Cálculo del ancho SOLO para el contenido del dock (barra)
			int w = CalcularAnchoNecesario(count);

			// Calcula la altura según el padding y _defaultSize
			int h = _config.PaddingTop + _defaultSize + _config.PaddingBottom;

			FormBackgroundHelper.ActualizarTamañoDesdeContenido(_form, w, h);
		}

		private void ReposicionarIconos()
		{
			int yCenter = (_form.ClientSize.Height - _defaultSize) / 2; // <-- Centrado vertical dinámico

			for (int i = 0; i < _iconos.Count; i++)
			{
				var pic = _iconos[i];
				pic.Width = _defaultSize;
				pic.Height = _defaultSize;
				pic.Left = _config.MarginX + i * (_defaultSize + _espaciado);
				pic.Top = yCenter; // <-- Usa el centrado vertical
			}
		}

		public void AgregarIcono(System.Drawing.Image imagen, string? tooltip = null, string? rutaEjecutable = null, string runcommand = "", Action? accionAlternativa = null)
		{
			// Evitar agregar duplicados basados en rutaEjecutable o tooltip
			if (!string.IsNullOrWhiteSpace(rutaEjecutable))
			{
				var rutaNormalizada = System.IO.Path.GetFullPath(rutaEjecutable);
				if (_rutasCargadas.Contains(rutaNormalizada))
					return; // Ya fue cargado antes
				_rutasCargadas.Add(rutaNormalizada);
			}
			else if (!string.IsNullOrWhiteSpace(tooltip))
			{
				if (_tooltipsCargados.Contains(tooltip))
					return; // Ya fue cargado por tooltip
				_tooltipsCargados.Add(tooltip);
			}

			int i = _iconos.Count;

			PictureBox pic = new PictureBox
			{
				Width = _defaultSize,
				Height = _defaultSize,
				Left = _config.MarginX + i * (_defaultSize + _espaciado),
				Top = _config.PaddingTop,
				SizeMode = PictureBoxSizeMode.Zoom,
				Cursor = Cursors.Hand
			};

			// --- Renderiza la imagen en un bitmap transparente ---
			Bitmap bmp = new Bitmap(_defaultSize, _defaultSize, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				g.Clear(System.Drawing.Color.Transparent);

				// Fondo configurable: color y radio de esquina
				System.Drawing.Color bgColor;
				try
				{
					if (!string.IsNullOrWhiteSpace(_config.IconBackgroundHex))
						bgColor = System.Drawing.ColorTranslator.FromHtml(_config.IconBackgroundHex);
					else
						bgColor = System.Drawing.Color.FromArgb(40, 40, 40);
				}
				catch { bgColor = System.Drawing.Color.FromArgb(40, 40, 40); }

				RellenarFondoRedondeado(g, bgColor);
				int padding = Math.Max(0, _config.IconPadding);
				var rect = new Rectangle(padding, padding, _defaultSize - padding * 2, _defaultSize - padding * 2);
				g.DrawImage(imagen, rect);
			}
			pic.Image = bmp;
			// Guardar la imagen ORIGINAL para regenerar el icono después
			_imagenOriginalPorIcono[pic] = imagen;

			if (!string.IsNullOrEmpty(tooltip))
			{
				ToolTip tt = new ToolTip();
				tt.SetToolTip(pic, tooltip);
				pic.Disposed += (s, e) => tt.Dispose();
			}

			pic.MouseEnter += (s, e) => _currentHovered = pic;
			pic.MouseLeave += (s, e) => { if (_currentHovered == pic) _currentHovered = null; };
			pic.MouseUp += (s, e) =>
			{
				if (e.Button == MouseButtons.Left)
				{
					Ejecutar(pic);
				}
				else if (e.Button == MouseButtons.Right)
				{
					MostrarMenuContextual(pic, e, tooltip, rutaEjecutable, runcommand);
				}
			};
			// Guardar la ruta asociada al icono SOLO si se pasó un runcommand o una ruta válida
			if (string.IsNullOrWhiteSpace(runcommand))
			{
				if (!string.IsNullOrWhiteSpace(rutaEjecutable))
				{
					_rutaPorIcono[pic] = rutaEjecutable;
				}
			}
			else
			{
				_rutaPorIcono[pic] = runcommand;
			}
			// Guardar la acción alternativa si existe
			if (accionAlternativa != null)
			{
				_accionesPersonalizadas[pic] = accionAlternativa;
			}

			_iconos.Add(pic);
			_form.Controls.Add(pic);
			ActualizarTamañoBarra();
			ReposicionarIconos();

		}

		/// <summary>
		/// Regenera el fondo de todos los iconos usando la imagen original y el config actual.
		/// Se usa cuando cambia el color de fondo o cambian características de visualización.
		/// </summary>
		// Fondo del icono con el radio de esquina configurado, el mismo al añadirlo y al regenerarlo.
		private void RellenarFondoRedondeado(Graphics g, System.Drawing.Color bgColor)
		{
			int radius = Math.Max(1, _config.IconCornerRadius);
			int w = _defaultSize;
			int h = _defaultSize;
			using (var path = new System.Drawing.Drawing2D.GraphicsPath())
			{
				var d = radius * 2;
				path.AddArc(0, 0, d, d, 180, 90);
				path.AddArc(w - d, 0, d, d, 270, 90);
				path.AddArc(w - d, h - d, d, d, 0, 90);
				path.AddArc(0, h - d, d, d, 90, 90);
				path.CloseFigure();
				using (SolidBrush bg = new SolidBrush(bgColor))
					g.FillPath(bg, path);
			}
		}

		public void RegenerarFondos()
		{
			foreach (var pic in _iconos)
			{
				// Obtener la imagen original guardada
				if (!_imagenOriginalPorIcono.ContainsKey(pic))
					continue;

				System.Drawing.Image originalImage = _imagenOriginalPorIcono[pic];

				// Renderizar la imagen con el nuevo fondo
				var bmp = new Bitmap(_defaultSize, _defaultSize, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
				using (Graphics g = Graphics.FromImage(bmp))
				{
					g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
					g.Clear(System.Drawing.Color.Transparent);

					// Fondo configurable: color y radio de esquina
					System.Drawing.Color bgColor;
					try
					{
						if (!string.IsNullOrWhiteSpace(_config.IconBackgroundHex))
							bgColor = System.Drawing.ColorTranslator.FromHtml(_config.IconBackgroundHex);
						else
							bgColor = System.Drawing.Color.FromArgb(40, 40, 40);
					}
					catch { bgColor = System.Drawing.Color.FromArgb(40, 40, 40); }

					RellenarFondoRedondeado(g, bgColor);

					int padding = Math.Max(0, _config.IconPadding);
					var rect = new Rectangle(padding, padding, _defaultSize - padding * 2, _defaultSize - padding * 2);
					g.DrawImage(originalImage, rect);
				}
				var imagenAnterior = pic.Image;
				pic.Image = bmp;
				imagenAnterior?.Dispose();
			}

			ReposicionarIconos();
			ActualizarTamañoBarra();
			_form.Invalidate();
		}


		/// <summary>
		/// Mueve el formulario para que quede centrado horizontalmente sobre la pantalla de donde nació.
		/// </summary>
		private async Task SetCenterScreen()
		{
			// Usa la pantalla asignada al IconsHelper
			var screenBounds = _screenToShow.Bounds;

			// Centra en horizontal
			_form.Location = new System.Drawing.Point(
				screenBounds.Left + (screenBounds.Width - _form.Width) / 2,
				screenBounds.Top
			);
		}

		private void MostrarMenuContextual(PictureBox pic, MouseEventArgs e, string? tooltip, string? rutaEjecutable, string? runcommand)
		{
			var ctx = new ContextMenuStrip();

			// Opciones solo si hay ruta
			if (_rutaPorIcono.TryGetValue(pic, out var ruta))
			{
				ctx.Items.Add("Abrir", null, (s, e) => Ejecutar(pic));
				ctx.Items.Add("Abrir carpeta", null, (s, e) =>
				{
					try { System.Diagnostics.Process.Start("explorer.exe", Path.GetDirectoryName(ruta)); } catch { }
				});
			}
			ctx.Items.Add("Propiedades", null, (s, e) =>
			{
				var msg = string.IsNullOrEmpty(runcommand.Trim()) ? ($"Icono: {tooltip}\nEjecutable: {rutaEjecutable}") : ($"Icono: {tooltip}\nComando: {runcommand}");
				MessageBox.Show(msg);
			});
			ctx.Items.Add("Ocultar", null, (s, e) => OcultarIconos());

			ctx.Closed += (s, ev) => _form.BeginInvoke(new Action(ctx.Dispose));
			// Mostrar el menú sobre el icono
			ctx.Show(pic, e.Location);
		}

		private void Ejecutar(PictureBox pic)
		{
			if (_accionesPersonalizadas.TryGetValue(pic, out var accion))
			{
				accion?.Invoke();
			}
			else if (_rutaPorIcono.TryGetValue(pic, out var ruta))
			{
				try
				{
					System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
					{
						FileName = ruta,
						UseShellExecute = true
					});
				}
				catch (Exception ex)
				{
					MessageBox.Show("Error al iniciar: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private void VerificarHover()
		{
			// Solo actualizar icono hovered si no estamos en animación
			if (_enAnimacion) return;

			if (_currentHovered != null)
			{
				if (_currentlyEnlarged != _currentHovered)
				{
					// Cancelar animación previa
					if (_currentlyEnlarged != null)
						Animar(_currentlyEnlarged, false);

					_currentlyEnlarged = _currentHovered;
					Animar(_currentHovered, true);
				}
			}
			else if (_currentlyEnlarged != null)
			{
				Animar(_currentlyEnlarged, false);
				_currentlyEnlarged = null;
			}

			// Si hay un icono con hover, reiniciar el timer de auto-ocultación
			// Esto mantiene la barra visible mientras el usuario interactúa con los iconos
			if (_currentHovered != null)
			{
				_autoHideTimer.Stop();
				_autoHideTimer.Start();
			}
		}

		private void VerificarPosicionMouse()
		{
			try
			{
				var mousePos = Cursor.Position;
				var screenBounds = _screenToShow.Bounds;

				// Verificar si el mouse está en el borde superior de esta pantalla
				bool mouseInTopEdge = mousePos.Y >= screenBounds.Top && mousePos.Y <= screenBounds.Top + _margenActivacion;

				// Verificar si el mouse está dentro del área del form
				bool mouseOverDock = mousePos.X >= _form.Left && mousePos.X <= _form.Right;

				// Si el dock está oculto y el mouse toca el borde superior, mostrarlo
				if (!_dockVisible && mouseInTopEdge && mouseOverDock)
				{
					MostrarIconos();
				}
				// Si el dock está visible y el mouse salió por ABAJO (está lejos), ocultarlo inmediatamente
				else if (_dockVisible && mousePos.Y > _form.Top + _form.Height + 10)
				{
					OcultarIconos();
				}
			}
			catch { }
		}

		private void Animar(PictureBox pic, bool agrandar)
		{
			_enAnimacion = true;
			if (agrandar)
				pic.BringToFront();

			int start = agrandar ? _defaultSize : (_defaultSize + ZoomAnimacion);
			int end = agrandar ? (_defaultSize + ZoomAnimacion) : _defaultSize;

			// Calculamos centro original del icono
			float cx = pic.Left + pic.Width / 2f;
			float cy = pic.Top + pic.Height / 2f;

			int frames = _animFrames > 0 ? _animFrames : 8;
			int frame = 0;
			var tmr = new System.Windows.Forms.Timer { Interval = 15 };
			tmr.Tick += (s, e) =>
			{
				frame++;
				// calcula tamaño actual (lineal interpolado)
				float t = (float)frame / frames;
				if (t > 1f) t = 1f;
				float size = start + (end - start) * t;
				int w = (int)Math.Round(size);
				int h = w;
				// posiciona para que el icono quede centrado en cx,cy
				pic.Left = (int)Math.Round(cx - w / 2.0);
				pic.Top = (int)Math.Round(cy - h / 2.0);
				pic.Width = w;
				pic.Height = h;
				if (frame >= frames)
				{
					tmr.Stop();
					tmr.Dispose();
					// asegurar valores finales exactos
					int finalSize = end;
					pic.Left = (int)Math.Round(cx - finalSize / 2.0);
					pic.Top = (int)Math.Round(cy - finalSize / 2.0);
					pic.Width = finalSize;
					pic.Height = finalSize;
					_enAnimacion = false;
				}
			};
			tmr.Start();
		}

		/// <summary>
		/// Anima el movimiento vertical del formulario de forma suave
		/// </summary>
		private void AnimarMovimientoVertical(int inicio, int fin, int duracionMs = 180)
		{
			int frames = 12;
			int frameDuration = duracionMs / frames;
			int frame = 0;

			var tmr = new System.Windows.Forms.Timer();
			tmr.Interval = frameDuration;
			tmr.Tick += (s, e) =>
			{
				frame++;
				// Interpolación suave con easing
				float t = (float)frame / frames;
				// Easing: empieza lento, acelera en medio, frena al final
				float easedT = t * t * (3f - 2f * t);
				int currentTop = inicio + (int)((fin - inicio) * easedT);
				_form.Top = currentTop;

				if (frame >= frames)
				{
					_form.Top = fin;
					tmr.Stop();
					tmr.Dispose();
				}
			};
			tmr.Start();
		}

		private void OcultarIconos()
		{
			if (!_iconosVisibles) return;

			foreach (var pic in _iconos)
				pic.Visible = false;

			// Mueve el form más arriba de la pantalla de forma suave
			int topActual = _form.Top;
			int ocultarTop = _screenToShow.Bounds.Top - _form.Height + 5; // Solo 5 píxeles visibles
			AnimarMovimientoVertical(topActual, ocultarTop, 180);

			_iconosVisibles = false;
			_dockVisible = false;
		}

		private void MostrarIconos()
		{
			if (_iconosVisibles) return;

			_form.TransparencyKey = System.Drawing.Color.Black;
			_form.BackColor = System.Drawing.Color.Black;

			int mostrarTop = _screenToShow.Bounds.Top;

			int ocultoTop = _screenToShow.Bounds.Top - _form.Height + 5; // Solo 5 píxeles visibles
			_form.Top = ocultoTop;

			foreach (var pic in _iconos)
				pic.Visible = true;

			// Mueve el form hacia abajo hasta mostrarlo de forma suave
			AnimarMovimientoVertical(ocultoTop, mostrarTop, 180);

			_iconosVisibles = true;
			_dockVisible = true;
		}

		/// <summary>
		/// Método llamado desde Window.cs cuando el mouse se mueve sobre el formulario.
		/// Reinicia el timer de auto-ocultación (el tiempo que comienza a contar desde el mouse)
		/// </summary>
		public void MouseSobreFormulario()
		{
			// Reinicia el contador cada vez que el mouse se mueve sobre el form
			// La animación empieza a contar: "el form solo se oculta
			// cuando el mouse no esté encima"
			_autoHideTimer.Stop();
			if (!_iconosVisibles)
				MostrarIconos();
			_autoHideTimer.Start();
		}

	}
}
