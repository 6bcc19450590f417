// Stand-in for the game's node server (socket.io) that the socket.io debug scene and SocketIOManager talk to: a plain
// socket.io server on 127.0.0.1, port REVOLVE_NODE_PORT (default 3000). A client that connects gets "connected";
// "init" {room, name} puts it in that room under that name; "message" {message} goes to everyone in its room
// (the sender too) as {name, message}. Start: node stubs/SocketIOServer/server.js
const http = require("http");
const { Server } = require("socket.io");

const port = parseInt(process.env.REVOLVE_NODE_PORT || "3000", 10);
const server = http.createServer();
const io = new Server(server, { path: "/socket.io" });

io.on("connection", (socket) => {
  console.log("connect " + socket.id);
  socket.emit("connected", { id: socket.id });
  socket.on("init", (data) => {
    if (socket.data.room) socket.leave(socket.data.room);
    socket.data.room = String(data.room);
    socket.data.name = String(data.name);
    socket.join(socket.data.room);
    console.log("init " + socket.data.name + " in " + socket.data.room);
  });
  socket.on("message", (data) => {
    if (!socket.data.room) return;
    console.log("message " + socket.data.name + " in " + socket.data.room);
    io.to(socket.data.room).emit("message", { name: socket.data.name, message: data.message });
  });
  socket.on("disconnect", () => console.log("disconnect " + socket.id));
});

server.listen(port, "127.0.0.1", () => console.log("socket.io server stand-in on http://127.0.0.1:" + port + "/socket.io/"));
